/*
 * Offsets the object opposite to the main camera's movement since Start, scaled per axis by
 * paralaxDirs. For example, a camera moved 2 right with an x factor of 0.5 shifts the object 1
 * left.
 */
using UnityEngine;

public class WaterParalax : MonoBehaviour
{
    Vector3 startPos;
    Vector3 camStartPos;
    Vector3 offsetPos;

    Camera cam;
    [SerializeField] Vector3 paralaxDirs;
    float yClamp;

    void Start()
    {
        startPos = transform.position;
        cam = Camera.main;
        camStartPos = cam.transform.position;
        yClamp = 0;
    }

    void Update()
    {
        offsetPos = camStartPos - cam.transform.position;
        offsetPos = Vector3.Scale(offsetPos, paralaxDirs);
        transform.position = startPos + offsetPos;
    }
}
