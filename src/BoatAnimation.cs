using UnityEngine;

public class BoatAnimation : MonoBehaviour {

    [SerializeField]
    private float speed = 2f;
    [SerializeField]
    private float turnSpeed = 70f;
    [SerializeField]
    private float seaHeight = -1.25f;

    public float TurnSpeed
    {
        get
        {
            return turnSpeed;
        }
    }

    /// <summary>
    /// Y is pinned on both ends, so the step is horizontal and frame-rate independent via speed
    /// times deltaTime.
    /// </summary>
    public Vector3 UpdatePosition(Vector3 position, Vector3 goal, out bool areWeThereYet, out float overflow)
    {
        //lock the Y, because the model is a bit bobbly and it makes the boat bob a bit.
        position.y = seaHeight;
        goal.y = seaHeight;
        position = Vector3Extensions.MoveTowards(position, goal, speed * Time.deltaTime, out areWeThereYet, out overflow);
        return position;
    }

    /// <summary>
    /// Same as UpdatePosition, but the caller supplies the step distance.
    /// </summary>
    public Vector3 UpdatePositionByDistance(Vector3 position, Vector3 goal, float distance, out bool areWeThereYet, out float overflow)
    {
        //lock the Y, because the model is a bit bobbly and it makes the boat bob a bit.
        position.y = seaHeight;
        goal.y = seaHeight;
        position = Vector3Extensions.MoveTowards(position, goal, distance, out areWeThereYet, out overflow);
        return position;
    }
}
