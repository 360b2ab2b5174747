/*
 * Pulses the alpha of a sprite or CanvasGroup back and forth between MinAlpha and MaxAlpha, each
 * leg lasting CycleTime. Start picks the phase, and Update moves the alpha, flipping direction
 * when the leg timer runs out. UpdateStartColor writes the result.
 */
using UnityEngine;
using System;

public class AlphaBlinker : MonoBehaviour
{
    public float MinAlpha = 0.2f;
    public float MaxAlpha = 1f;
	public float CycleTime = 4f;

	public bool randomStartAlpha = false; //случайно устанавливать цвет в начале старта
	//внутренняя логика
	private Color startColor;
	private SpriteRenderer sprite;
	private CanvasGroup group;
	private float curTime;
	private float curAlpha;
	private float curAlphaDelta;
	private static System.Random rand = new System.Random();
	void Start()
	{
		sprite = GetComponent<SpriteRenderer>();
		group = GetComponent<CanvasGroup>();
		if (sprite != null)
			startColor = sprite.color;

		if (randomStartAlpha) //случайно устанавливать цвет в начале старта
		{
			// A random value below MinAlpha is raised to it. The countdown is set to the time left
			// to climb to MaxAlpha: with Min 0.2, Max 1, CycleTime 4 and a start of 0.6, that is
			// 0.4 / 0.8 * 4 = 2 s at 0.2 per second.
			float targetAlpha = (float)rand.NextDouble() * MaxAlpha; //рассчет цвета
			targetAlpha = Mathf.Max(targetAlpha, MinAlpha); //рассчет цвета
			UpdateStartColor(targetAlpha); //рассчет цвета

			float targetTime = (MaxAlpha - targetAlpha) / (MaxAlpha - MinAlpha) * CycleTime; //рассчет времени простоя
			curAlpha = targetAlpha;
			curDir = 1;
			curTime = targetTime;
			curAlphaDelta = (MaxAlpha - MinAlpha) / CycleTime;
		}
		else //переключиться на обычный режим мерцания
			StartAlphaCycle();
	}

	void UpdateStartColor(float alpha)
	{
		startColor.a = alpha;
		// The SpriteRenderer takes precedence, and a CanvasGroup is written only when there is no
		// sprite.
		if (sprite != null)
		{
			sprite.color = startColor;
		}
		else if (group != null)
		{
			group.alpha = startColor.a;
		}
	}

	void OnAlphaUpdate(float alpha)
	{
		UpdateStartColor(alpha);
	}

	void StartAlphaCycle()
	{
		randomStartAlpha = false;
		curAlpha = MaxAlpha;
		curTime = CycleTime;
		curDir = -1;
		curAlphaDelta = (MaxAlpha - MinAlpha) / CycleTime;
	}

	//внутреняя логика
	float curDir = 1f;

	void Update()
	{
		// Unscaled time keeps the blink running while Time.timeScale is zero.
		curTime -= Time.unscaledDeltaTime;
		if (curTime <= 0)
		{
			curTime = CycleTime;
			curDir *= -1f;
		}
		curAlpha += curDir * curAlphaDelta * Time.unscaledDeltaTime;
		curAlpha = Mathf.Clamp(curAlpha, MinAlpha, MaxAlpha);

		OnAlphaUpdate(curAlpha);
	}
}
