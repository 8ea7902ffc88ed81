/*
 * Builds a 10 by 10 grid of cubes at start and colours each one black or white by sampling Perlin
 * noise at its cell.
 */
using UnityEngine;

public class NoiseGridgeneration : MonoBehaviour
{
    private int _gridSizeX = 10;
    private int _gridSizeZ = 10;
    private float _noiseScale = 0.3f;
    private int _seed = 42;
    private float _threshold = 0.5f;

    void Start()
    {
        generateGrid();
    }

    void generateGrid()
    {
        for (int x = 0; x < _gridSizeX; x++)
        {
            for (int y = 0; y < _gridSizeZ; y++)
            {
                // The seed shifts the sample point, so with seed 42 and scale 0.3, cell (0, 0)
                // samples at (12.6, 12.6).
                float noiseValue = Mathf.PerlinNoise((x + _seed) * _noiseScale, (y + _seed) * _noiseScale); 
                Color cellColor = (noiseValue > _threshold) ? Color.black : Color.white;
                GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                cube.transform.position = new Vector3(x * 1.5f, 0, y * 1.5f);
                // Accessing material gives each cube its own material instance.
                cube.GetComponent<Renderer>().material.color = cellColor;
            }
        }
    }
}
