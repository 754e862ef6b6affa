using UnityEngine;

/// <summary>
/// Smooths a grid of values in place with a 5 by 5 Gaussian kernel (sigma 1), applied as a
/// horizontal and a vertical pass. Cells beyond the grid's edge take the value of the edge cell.
/// </summary>
public static class GaussianBlur
{
    const int Radius = 2;
    const float Sigma = 1f;

    static readonly float[] kernel = CreateKernel();

    static float[] CreateKernel()
    {
        var weights = new float[Radius * 2 + 1];
        float sum = 0f;
        for (int i = -Radius; i <= Radius; i++)
        {
            float w = Mathf.Exp(-(i * i) / (2f * Sigma * Sigma));
            weights[i + Radius] = w;
            sum += w;
        }
        for (int i = 0; i < weights.Length; i++)
        {
            weights[i] /= sum;
        }
        return weights;
    }

    /// <summary>
    /// The values are indexed y * width + x.
    /// </summary>
    public static void Execute(float[] values, int width, int height)
    {
        var temp = new float[values.Length];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                float acc = 0f;
                for (int k = -Radius; k <= Radius; k++)
                {
                    int sx = Mathf.Clamp(x + k, 0, width - 1);
                    acc += values[y * width + sx] * kernel[k + Radius];
                }
                temp[y * width + x] = acc;
            }
        }

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                float acc = 0f;
                for (int k = -Radius; k <= Radius; k++)
                {
                    int sy = Mathf.Clamp(y + k, 0, height - 1);
                    acc += temp[sy * width + x] * kernel[k + Radius];
                }
                values[y * width + x] = acc;
            }
        }
    }
}
