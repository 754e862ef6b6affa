using UnityEngine;

/// <summary>
/// One half-line of the diplomacy view: from ourCity towards theirCity, coloured by our city's
/// opinion of theirs, with a face icon for the feeling and an end icon where the half-line stops.
/// DiplomacyRelationsDrawer creates and updates it.
/// </summary>
public class DiplomacyRelationsLine : MonoBehaviour
{
    public City ourCity;
    public City theirCity;
    public Vector3 ourPosition;
    public Vector3 theirPosition;

    public LineRenderer thisLineRenderer;
    public SpriteRenderer thisLinesIcon;
    public GameObject thisLineEndIcon;

    public void SetSprite(Sprite sprite)
    {
        thisLinesIcon.sprite = sprite;
    }

    /// <summary>
    /// Puts the face icon the given fraction of the way along the line; 0 is at its start.
    /// </summary>
    public void SetProgress(Vector3 from, Vector3 to, float progress)
    {
        thisLinesIcon.transform.position = Vector3.Lerp(from, to, progress);
    }

    /// <summary>
    /// Puts the end icon at the drawn end of the line, turned towards the other city and tinted.
    /// </summary>
    public void SetLineEndIcon(Vector3 from, Vector3 to, Vector3 target, Color color, LineRenderer line)
    {
        thisLineEndIcon.transform.position = line.GetPosition(line.positionCount - 1);
        thisLineEndIcon.transform.rotation = Quaternion.LookRotation(target - from);
        SpriteRenderer endIconRenderer = thisLineEndIcon.GetComponent<SpriteRenderer>();
        if (endIconRenderer)
            endIconRenderer.color = color;
    }
}
