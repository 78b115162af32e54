/*
 * Scatters points across a rectangle centred on a position, keeping only those where fractal
 * Perlin noise falls below a density threshold, and gives each kept point a random uniform scale;
 * positionList and scaleList stay index-matched.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class LBCluster
{
	public List<Vector3> positionList;
	public List<Vector3> scaleList;
    
    public LBCluster()
	{
		positionList = new List<Vector3>();
		scaleList = new List<Vector3>();
	}
    
    public void PopulateCluster(Vector3 position, Rect boundary, float minScale, float maxScale, float density, float resolution)
    {
    	if (positionList == null)
    	{
    		positionList = new List<Vector3>();
    	}
    	else
    	{
    		positionList.Clear();
    	}
    	if (scaleList == null)
    	{
    		scaleList = new List<Vector3>();
    	}
    	else
    	{
    		scaleList.Clear();
    	}
    	
    	// Corner of the rectangle: width spans x, height spans z.
    	Vector3 origin = new Vector3(position.x - boundary.width / 2, position.y, position.z - boundary.height / 2);
	    // One offset on both axes, so each call samples a different noise region.
	    float rnd = Random.Range(0f, boundary.width);
		Vector2 perlinCoord = Vector2.zero;
		float freq = boundary.width / 5;
	    
	    // Stepping in integer thousandths, e.g. resolution 0.5 gives steps of 500 (0.5 units).
	    int rezint = Mathf.FloorToInt(resolution * 1000);
		int maxX = Mathf.FloorToInt(boundary.width * 1000);
		int maxY = Mathf.FloorToInt(boundary.height * 1000);
		float tmpx = 0;
		float tmpy = 0;
	    for (int x = 0; x < maxX; x += rezint)
 		{
 			for (int y = 0; y < maxY; y += rezint)
 			{
				tmpx = (float) x / 1000;
				tmpy = (float) y / 1000;
				perlinCoord.x = tmpx + rnd;
				perlinCoord.y = tmpy + rnd;
				// Distance from mid-noise times four, e.g. noise 0.6 gives 0.4, kept when density
				// is 0.5.
				float result = Mathf.Abs(LBNoise.PerlinFractalNoise(perlinCoord.x / freq, perlinCoord.y / freq, 5) - 0.5f) * 4;
				if (result < density)
				{
					positionList.Add(new Vector3(origin.x + tmpx, origin.y, origin.z + tmpy));
					scaleList.Add(Vector3.one * Random.Range(minScale, maxScale));
				}
			}
		}
    }
}
