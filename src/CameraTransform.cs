/*
 * Exposes the camera transform's local position, yaw and pitch as three protobuf members, so the
 * camera pose can be serialized and restored through one static instance.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
[AddComponentMenu("Camera/Transform")]
public class CameraTransform : MonoBehaviour
{
    public static CameraTransform instance { get; private set; }

    [SerializeField]
    Transform cam;


    private void Awake()
    {
        instance = this;
        // With no transform assigned, the component drives its own transform.
        if (!cam)
        {
            cam = transform;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    [ProtoMember(1)]
    public Vector3 position
    {
        get
        {
            return cam.localPosition;
        }
        set
        {
            cam.localPosition = value;
        }
    }

    [ProtoMember(2)]
    public float yaw
    {
        get
        {
            return cam.localEulerAngles.y;
        }
        // Each setter rebuilds the whole euler triple from the other stored angle and a roll of
        // zero, so any roll is lost on assignment.
        set
        {
            cam.localEulerAngles = new Vector3(pitch, value, 0);
        }
    }

    [ProtoMember(3)]
    public float pitch
    {
        get
        {
            return cam.localEulerAngles.x;
        }
        set
        {
            cam.localEulerAngles = new Vector3(value, yaw, 0);
        }
    }
}
