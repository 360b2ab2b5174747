using UnityEngine;

public class Rotetor : MonoBehaviour
{
    public float speed = 10f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // speed is degrees per second around Z, scaled by deltaTime.
        this.transform.localRotation *= Quaternion.Euler(0, 0, speed * Time.deltaTime);
    }
}
