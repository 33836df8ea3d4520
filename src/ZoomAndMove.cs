/*
 * SwitchDirection flips right once a second. Update eases the scale 1% of the way toward the
 * target each frame and spins about z at speed degrees per second, with the direction set by
 * right. The target is set after the ease, so it lags one frame.
 */
using UnityEngine;

public class ZoomAndMove : MonoBehaviour
{
    public bool right = false;
    Vector3 targetScale = new Vector3(1, 1, 1);
    public int speed = 30;
    public float tPassed = 0;

    void Start()
    {
        InvokeRepeating("SwitchDirection", 1, 1);
    }
    // Update is called once per frame
    void Update()
    {
        
        transform.localScale = Vector3.Lerp(transform.localScale, targetScale, .01f);
        
        if (right)
        {
            targetScale = Vector3.one * 1.5f;
            transform.Rotate(Vector3.forward * speed * Time.deltaTime);
        }
        else
        {
            targetScale = Vector3.one * .5f;
            transform.Rotate(Vector3.forward * -speed * Time.deltaTime);
        }
    }
    void SwitchDirection()
    {
        right = !right;
    }
}
