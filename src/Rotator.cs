/*
 * Spins this object all the time about vector, at speed degrees per second scaled by the vector's
 * length, and can start from a random whole-degree offset.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    float speed;
    [SerializeField]
    Vector3 vector;
    [SerializeField]
    bool randomOffset;
    Transform myTrans;
    Vector3 newEulerAngle;
    [SerializeField]
    Space space;

    void Start ()
    {
        myTrans = transform;
        // Random.Range with int arguments excludes 360, so the offset is 0–359 times vector,
        // turned in local space.
        if (randomOffset)
            myTrans.Rotate(vector * Random.Range(0, 360));
    }
	
	void Update ()
    {
        // A vector of (0,0,1) and a speed of 90 turn the object 90 degrees per second about z in
        // the chosen space.
        myTrans.Rotate(vector * speed * Time.deltaTime, space);
    }
}
