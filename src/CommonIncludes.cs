/*
 * Collects shared constants, build flags and static helpers used across the game: a colour
 * converter, loading a sprite from a file path, coroutine tweens that drive a callback from a
 * start value to an end value, a delayed call, and angle helpers. The tween coroutines call their
 * delegate every frame and always finish by passing the exact end value. AngleByVector maps a 2D
 * direction onto a 0–8 scale measured from a fixed reference vector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace game;

public class CommonIncludes : MonoBehaviour
{
    /////////////////////////////////////////
    //user parameters
    public const bool COLLECTION_MODE = true;
    public const bool DEMO_MODE = false;
    public const bool SURVEY_EXIT_MESSAGE = false;
    public const bool GAMEPLAY_CHEATS_ON = true;
    public const bool MAP_CHEATS_ON = true;
    public static int FULL_VERSION_LEVEL_COUNT = 30;
    public static int DEMO_VERSION_LEVEL_COUNT = 14;
    public static int LEVEL_COUNT = FULL_VERSION_LEVEL_COUNT;
    public static int COLLECTION_LEVEL_COUNT = 31;
    public static int ARTEF_COUNT = 18;
    public static Vector3 NanVector3 = new Vector3(float.NaN, float.NaN, float.NaN);
    /// <summary>
    /// Computed once when the type is initialised, as the reciprocal of the tangent of a fixed
    /// angle in radians.
    /// </summary>
    public static readonly float PlaneAngle = (1 / Mathf.Tan(0.6230826f));
    public static Color ConvertColor(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
    public static Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f, bool isMinimazed = false)
    {
        // Returns null both for a missing file and for bytes that fail to decode.
        if (System.IO.File.Exists(FilePath) == false) { return null; }
        byte[] PngAsBytes = System.IO.File.ReadAllBytes(FilePath);
        // The 4×4 size and DXT1 format are starting values only; LoadImage replaces size and
        // format with those of the decoded image, and isMinimazed controls mipmaps.
        Texture2D Tex2D = new Texture2D(4, 4, TextureFormat.DXT1, isMinimazed);
        if (ImageConversion.LoadImage(Tex2D, PngAsBytes) == true)
        {
            if (Tex2D.Equals(null) == false)
            {
                // The pivot (0,0) is the sprite's bottom-left corner.
                return Sprite.Create(Tex2D, new Rect(0, 0, Tex2D.width, Tex2D.height), new Vector2(0, 0), PixelsPerUnit);
            }
        }
        return null;
    }

    public delegate void changeParametr(float value);
    public delegate void changeVector(Vector3 value);
    public delegate void procedure();

    public static System.Collections.IEnumerator UniversalTimeLerp(float startValue, float endValue, float forTime, changeParametr func)
    {
        float t = 0f;
        while (t < 1f)
        {
            func(Mathf.Lerp(startValue, endValue, t));
            yield return null;
            // Unscaled time keeps this tween running while Time.timeScale is 0; the deltaTime
            // versions below stall while paused.
            t += Time.unscaledDeltaTime / forTime;
        }
        func(endValue);
    }

    public static System.Collections.IEnumerator DoAfterSeconds(float waitSecond, procedure proc)
    {
        // Delays at or above this threshold never wait and never call proc.
        if (waitSecond >= 1.7014117e+38f) { yield break; }
        yield return new WaitForSeconds(waitSecond);
        proc();
    }

    /// <summary>
    /// Unit vector pointing up and turned 22.5° counter-clockwise, which is the zero reference for
    /// AngleByVector.
    /// </summary>
    static Vector2 baseV = new Vector2(-Mathf.Sin(22.5f * Mathf.Deg2Rad),Mathf.Cos(22.5f * Mathf.Deg2Rad));

    static float Dot(Vector2 lhs, Vector2 rhs)
    {
        return lhs.x * rhs.x + lhs.y * rhs.y;
    }
    static float kEpsilonNormalSqrt = 1E-15F;
    static float Angle(Vector2 from, Vector2 to)
    {
        // sqrt(a) * sqrt(b) = sqrt(a * b) -- valid for real numbers
        float denominator = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        // Zero-length input yields 0 instead of dividing by zero.
        if (denominator < kEpsilonNormalSqrt)
            return 0F;

        // Clamping keeps rounding error from pushing the cosine outside Acos's domain.
        float dot = Mathf.Clamp(Dot(from, to) / denominator, -1F, 1F);
        return Mathf.Acos(dot) * Mathf.Rad2Deg;
    }

    static float SignedAngle(Vector2 from, Vector2 to)
    {
        float unsignedAngle = Angle(from, to);

        // The sign is taken from the 2D cross product; Mathf.Sign returns 1 for 0, so parallel and
        // opposite vectors count as positive.
        float sign = Mathf.Sign(from.x * to.y - from.y * to.x);
        return unsignedAngle  * sign;
    }
    static float sqrt2 = Mathf.Sqrt(2);

    public static float AngleByVector(Vector2 delta)
    {

        // The signed angle in [-180, 180] becomes (180 − angle) / 360 × 8, a value from 0 to 8
        // where each unit covers 45°; a delta equal to baseV gives 4.
        return ((180 - CommonIncludes.SignedAngle(baseV, delta))/360f)*8f;
    }

    public static bool IsPeopleTypesEqual(E_PEOPLE_TYPE typeA, E_PEOPLE_TYPE typeB)
    {
        if (typeA == typeB) { return true; }                
        return false;
    }
    /// <summary>
    /// Runs forward then back and resets to startValue; when single_time is false it repeats with
    /// no exit of its own, so the caller has to stop the coroutine.
    /// </summary>
    public static System.Collections.IEnumerator UniversalPingPongLerp(float startValue, float endValue, float forTime, bool single_time, changeParametr func)
    {
        do
        {
            yield return UniversalLerp(startValue, endValue, forTime, func);
            yield return UniversalLerp(endValue, startValue, forTime, func);
            func(startValue);
        }
        while (single_time == false);
    }

    public static System.Collections.IEnumerator UniversalLerp(float startValue, float endValue, float forTime, changeParametr func)
    {
        float t = 0f;
        while (t < 1f)
        {
            func(Mathf.Lerp(startValue, endValue, t));
            yield return null;
            // A forTime of 0 makes t infinite after the first frame, so the tween reports
            // startValue once, then endValue.
            t += Time.deltaTime / forTime;
        }
        func(endValue);
    }

    public static System.Collections.IEnumerator UniversalLerp(Vector3 startValue, Vector3 endValue, float forTime, changeVector func)
    {
        float t = 0f;
        while (t < 1f)
        {
            func(Vector3.Lerp(startValue, endValue, t));
            yield return null;
            t += Time.deltaTime / forTime;
        }
        func(endValue);
    }

    public static Quaternion DirectionByVector2(Vector2 vector)
    {
        // The y component is stretched by √2 and moved into z before the rotation from the left
        // axis is taken.
        Vector3 vector3 = new Vector3(vector.x, 0.0f, vector.y * sqrt2);
        return Quaternion.FromToRotation(Vector2.left, vector3);
    }

}
