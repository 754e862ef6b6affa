/*
 * Sits on a camera and draws a square grid of lines on the y = 0 plane after the camera renders.
 * Update finds where the ray through the screen centre meets that plane, and OnPostRender snaps
 * that point to the grid spacing and emits the lines with GL.
 */
using UnityEngine;

public class InfiniteGrid : MonoBehaviour {
    [SerializeField]
    private int gridCount = 5;
    [SerializeField]
    private float gridSize = 1;
    [SerializeField]
    private Material material;

    private Plane world = new Plane(Vector3.up, Vector3.zero);

    private Vector3 lookPosition;
    private Camera cam;

    private void Awake() {
        cam = GetComponent<Camera>();
    }

    private void Update() {
        Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));

        float distanceToPlane;

        world.Raycast(ray, out distanceToPlane);

        lookPosition = ray.GetPoint(distanceToPlane);
    }

    private void OnPostRender() {
        GL.PushMatrix();
        material.SetPass(0);
        GL.Begin(GL.LINES);

        // Snapping the origin to multiples of gridSize keeps the lines at fixed world positions
        // while the camera moves, instead of sliding with it.
        Vector3 origin = new Vector3(Round(lookPosition.x), 0, Round(lookPosition.z));

        // With gridCount 5 and gridSize 1, i runs from -4 to 5, giving 10 lines along each axis at
        // offsets -4.5 to 4.5 from origin, each spanning -4.5 to 4.5.
        for (int i = -gridCount + 1; i < gridCount + 1; ++i) {
            GL.Vertex(origin + new Vector3((i * gridSize) - .5f * gridSize, 0, gridCount * gridSize - .5f * gridSize));
            GL.Vertex(origin + new Vector3((i * gridSize) - .5f * gridSize, 0, -gridCount * gridSize + .5f * gridSize));
            GL.Vertex(origin + new Vector3(gridCount * gridSize - .5f * gridSize, 0, (i * gridSize) - .5f * gridSize));
            GL.Vertex(origin + new Vector3(-gridCount * gridSize + .5f * gridSize, 0, (i * gridSize) - .5f * gridSize));
        }

        GL.End();
        GL.PopMatrix();
    }

    private float Round(float x) {
        // Rounds to the nearest multiple of gridSize: 2.6 with size 1 gives 3.
        return Mathf.Round(x / gridSize) * gridSize;
    }
}
