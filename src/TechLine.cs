using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A line segment in the tech tree window, drawn from a parent tech towards a tech that depends
/// on it.
/// </summary>
public class TechLine : MonoBehaviour
{
    [SerializeField]
    private Image image;

    private TechTree.Tech parentTech;

    public void SetParentTech(TechTree.Tech tech)
    {
        parentTech = tech;
    }

    public void SetLineColor(Color color)
    {
        image.color = color;
    }

    /// <summary>
    /// Colors the line only if it comes from the given parent tech.
    /// </summary>
    public void SetLineColor(Color color, TechTree.Tech parentTech)
    {
        if(this.parentTech == parentTech)
        {
            SetLineColor(color);
        }
    }
}
