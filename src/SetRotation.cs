/*
 * Each frame, rotates the object by vectorRotate times speed and sends the resulting rotation
 * matrix to mat as _Rotation.
 */
using UnityEngine;

public class SetRotation : MonoBehaviour {

    public Vector3 vectorRotate;
    public Material[] materials;
    public Material mat;
    public float speed = 2;

    Matrix4x4 m = new Matrix4x4();

    void Update()
    {
        transform.Rotate(vectorRotate * speed);

        m.SetTRS(Vector3.zero, transform.rotation, new Vector3(1, 1, 1));
        mat.SetMatrix("_Rotation", m);
    }


}
