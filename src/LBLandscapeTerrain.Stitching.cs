/*
 * Blends heightmaps across the seam between one terrain and its neighbouring terrains, and answers
 * height and slope queries and single-sample edits over a landscape's child terrains.
 * StitchTerrainEdge walks a band of heightmap samples inward from one edge of terrain1. It mirrors
 * each sample to a point the same distance outside that edge, finds the stitch terrain holding
 * that point, and hands both to StitchAdjustHeights, which writes eased heights into both arrays.
 * The neighbour's heightmap is cached and flushed only when the target terrain changes and once at
 * the end; terrain1's heights are written back last, and UpdateNeighbours can relink Unity
 * neighbour references on each switch. The shared static members coords, heightmapResolution and
 * height are overwritten by these methods, so after a call they hold only that call's values.
 */
using UnityEngine;
using System;
using System.Linq;


public partial class LBLandscapeTerrain {
	
	#region Stitching Edge Between Two Terrain Scripts
	
	
	#region StitchTerrainEdge(...)
	
	
	/// <summary>
	/// Returns true only when the inputs pass validation and one of the two edge branches reaches
	/// the write-back of terrain1's heights. A failed check logs an error and returns false without
	/// touching any heightmap. terrain1Bounds serves as terrain1's world x/z rectangle, with world
	/// z held in its y fields, because every world position here is built from it.
	/// StitchLandscapeWeight picks where the shared seam height lands between the two sides.
	/// </summary>
	public static bool StitchTerrainEdge(LBLandscape landscape1, LBLandscape landscape2, Terrain terrain1, string terrain1Edge, Rect terrain1Bounds, Terrain[] stitchToTerrains, int StitchEdgeDistanceInMetres, float StitchLandscapeWeight, bool SetNeighbours) {
		
		// Stitches the passed neighbour terrain to tAdd.
		// - returns true if stitch successful.
		// If all works, and the heights at the same coordinates on opposing edges match, the result is a
		// single smooth surface.
		
		bool stitched = false;
		// Valid edge names. The input is upper-cased first, so "left" and "Left" both match.
		string[] terrainEdges = {"TOP", "RIGHT", "LEFT", "BOTTOM"};
		
		int x = 0;
		int y = 0;
		int offset = 0;
		int l2StitchIndex = 0;
		int l1hRes = 0;
		int l2hRes = 0;
		// l2Index is the stitch terrain whose heights are held in l2Heights. It starts at -1,
		// meaning none is loaded, so the first match always triggers a load. l2IndexHold is reset
		// to -2 for each sample and means no terrain was found.
		int l2Index = -1;
		int l2IndexHold = -2;
		float l2Dist = float.PositiveInfinity;
		float l2DistHold = 0.0f;

		// Placeholder that is replaced by a real GetHeights load before anything is written into
		// it. The l2Index >= 0 guard keeps it from ever being flushed.
		float[,] l2Heights = new float[1,1];
		float[,] l1Heights;
		float l1Height = 0.0f;
		float l1EdgeHeight = 0.0f;
		float t1t2WorldPosHeightOffset = 0.0f; // terrain2 may be positioned higher than terrain 1 - so store this diff & apply it
		
		Vector3 terrain1WorldPos = Vector3.zero;
		Vector3 terrain1WorldEdgePos = Vector3.zero;
		Vector3 l1TerrainWorldPosition = Vector3.zero;
		Vector3 t2pos = Vector3.zero;
		Vector3 l2TerrainWorldPos = Vector3.zero;
		Vector3 l2WorldSize = Vector3.zero;
		Vector3 heightmapScale = Vector3.zero;
		
		Rect l2Bounds = new Rect();
		
		// Added to each candidate's width and height before Contains is called. Rect.Contains
		// excludes the max edges, so without this a mirrored point lying exactly on a terrain's
		// far side would match nothing.
		float tolerance = 0.005f;
		
		int StitchEdgeDistance = 0;		
		
		terrain1Edge = terrain1Edge.ToUpper();
		
		if (terrain1 == null) {
			Debug.LogError("StitchTerrainEdge - the terrain is null");
		} else if (!terrainEdges.Contains(terrain1Edge)) {
			Debug.LogError("StitchTerrainEdge - " + terrain1Edge + " is not a defined edge type");
		} else if (stitchToTerrains == null) {
			Debug.LogError("StitchTerrainEdge - stitchToTerrains is null");
		} else if (stitchToTerrains.Length == 0) {
			Debug.LogError("StitchTerrainEdge - stitchToTerrains does not contain any terrain");
		} else if (StitchEdgeDistanceInMetres < 1) {
			Debug.LogError("StitchTerrainEdge - StitchEdgeDistance cannot be less than 1 metre");
		} else if (StitchEdgeDistanceInMetres > Mathf.RoundToInt(terrain1.terrainData.size.x) || StitchEdgeDistanceInMetres > Mathf.RoundToInt(terrain1.terrainData.size.z)) {
			Debug.LogError("StitchTerrainEdge - StitchEdgeDistance cannot be greater than " + Mathf.Min(terrain1.terrainData.size.x, terrain1.terrainData.size.z));
		} else {
			l1hRes = terrain1.terrainData.heightmapResolution;
			heightmapScale = terrain1.terrainData.heightmapScale;
			
			// Converts the band width from metres to heightmap samples using the x spacing. A 1000
			// m terrain at resolution 513 has spacing 1000/512 ≈ 1.953 m, so 50 m becomes
			// round(25.6) = 26 samples.
			StitchEdgeDistance = Mathf.RoundToInt(StitchEdgeDistanceInMetres / heightmapScale.x);
			// Reads the whole heightmap once; it is indexed [row z, column x]. Every stitched
			// sample is edited in this array and written back with a single SetHeights after the
			// loops.
			l1Heights = terrain1.terrainData.GetHeights(0, 0, l1hRes, l1hRes);
			
			// Stitch terrain
			if (terrain1Edge == "LEFT" || terrain1Edge == "RIGHT") {

				for (y=0; y<l1hRes; y++) {
					
					if (terrain1Edge == "LEFT") {
						
						// Columns run from the edge inward, so x == 0 is visited first. That sets
						// l1EdgeHeight before the inner samples of the same row use it.
						for (x=0; x<StitchEdgeDistance; x++) {

							// heights
							l1Height = l1Heights[y,x];
							
							// t1 point
							terrain1WorldPos.x = heightmapScale.x * x + terrain1Bounds.xMin; 
							terrain1WorldPos.z = heightmapScale.z * y + terrain1Bounds.yMin;
							terrain1WorldPos.y = heightmapScale.y * l1Height + terrain1.transform.position.y;
							
							if (x==0) {
								// The edge sample's height is captured once per row and reused for
								// every inner sample of that row.
								l1EdgeHeight = l1Height;
								// world pos of t1's edge
								terrain1WorldEdgePos.x = terrain1Bounds.xMin;
								terrain1WorldEdgePos.z = terrain1WorldPos.z;
								terrain1WorldEdgePos.y = heightmapScale.y * l1EdgeHeight + terrain1.transform.position.y;
								// This is the seam point at this row's z, with y left at 0. It is
								// passed as t2WorldEdgePos, where the neighbour's own edge height
								// is sampled.
								l1TerrainWorldPosition = new Vector3(terrain1Bounds.xMin,0,terrain1WorldPos.z); 
							}
							
							offset = x; 
							
							// Builds the mirror point: a sample offset steps inside the left edge
							// maps to the point the same number of steps outside it, in the same
							// row. For example, offset 3 with 2 m spacing lands 6 m below xMin.
							// Its x and z go into coords for the Contains tests.
							t2pos = new Vector3(terrain1Bounds.xMin - (offset * heightmapScale.z),0,terrain1WorldPos.z);
							
							// test to see if the terrain2 point falls on any of the passed terrains.
							coords.x = t2pos.x;
							coords.y = t2pos.z;
							
							// Resets the per-sample search state: no match yet, and the
							// closest-origin distance restarts at infinity for corner rows.
							l2IndexHold = -2;
							l2Dist = float.PositiveInfinity;
							l2DistHold = 0.0f;

							// Tests every stitch terrain's world x/z rectangle, grown by
							// tolerance, against the mirrored point.
							for (int l2=0; l2<stitchToTerrains.Length; l2++) {
								
								l2TerrainWorldPos = stitchToTerrains[l2].transform.position;
								l2WorldSize = stitchToTerrains[l2].terrainData.size;
								l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								Rect l2Bounds2 = new Rect(l2Bounds.xMin, l2Bounds.yMin, l2Bounds.width + tolerance, l2Bounds.height + tolerance);
								
								// On the first and last rows the mirrored point can sit on the
								// boundary between two stitch terrains. There, every candidate is
								// tested and the one whose min corner is nearest terrain1's min
								// corner wins; the strict < keeps the earlier index on ties.
								// Interior rows simply take the first terrain that contains the
								// point.
								if (y==0 || y==l1hRes-1) {
									// This is a corner point so keep testing until we find closest terrain index
									if (l2Bounds2.Contains(coords)) {
										// we want the one whose origin is closest to 1's
										l2DistHold = DistanceBetweenTerrainOriginsSquared(ref terrain1Bounds, l2Bounds);
										if (l2DistHold < l2Dist) {
											// this terrain is closer to l1
											l2Dist = l2DistHold;
											l2IndexHold = l2;
										}
										continue;
									}
								} else {
									// This is not a corner so we just want to find any terrains whose bounds the point falls in
									// as there will never be an ambiguous selection.
									if (l2Bounds2.Contains(coords)) {
										l2IndexHold = l2;
										break;
									} // else continue...
								}
							}
							
							// If we've found a terrain for this t1 point then store it temporarily (l2i).
							if (l2IndexHold >= 0) {
								
								// Only samples whose mirrored point lands on some stitch terrain
								// are adjusted. Samples whose point falls outside all of them keep
								// their heights.
								l2StitchIndex = l2IndexHold;
								
								// Has the t2 subscript left the previously indexed terrain and does it have heights
								// to stitch to?
								if (l2StitchIndex != l2Index) {
									
									// When the target terrain switches, the pending edits for the
									// previous terrain are written out first. This keeps them from
									// being lost and lets a later reload of that terrain see them.
									// SetHeightsDelayLOD defers Unity's LOD rebuild for that
									// terrain.
									if (l2Index >= 0 && l2Heights != null) {
										stitchToTerrains[l2Index].terrainData.SetHeightsDelayLOD(0, 0, l2Heights);
										l2Heights = null;
									}
									
									// Loads the new target's full heightmap for editing.
									// StitchAdjustHeights still reads source heights through
									// terrainData, which does not yet include the edits held in
									// this array.
									l2Heights = stitchToTerrains[l2StitchIndex].terrainData.GetHeights(0, 0, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution);
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									
									// Update the neighbour references of the terrains
									if (SetNeighbours) {
										// Neighbour links are updated once per switch to a new
										// target terrain, not once per sample.
										UpdateNeighbours(landscape1, landscape2, terrain1, stitchToTerrains[l2StitchIndex], terrain1Edge);
									}
									
									l2Index = l2StitchIndex;
								}
								
								// Vertical difference between the two terrains' origins, in world
								// units. StitchAdjustHeights converts it to terrain1's normalised
								// scale so both heights share a common base.
								t1t2WorldPosHeightOffset = terrain1.transform.position.y - stitchToTerrains[l2StitchIndex].transform.position.y;
								
								// On corner rows the search loop runs to its end. That leaves
								// l2TerrainWorldPos and l2WorldSize holding the last candidate
								// tested, which may not be the one chosen, so they are reloaded
								// for the selected index. On interior rows the break already
								// leaves them pointing at the match.
								if (y==0 || y==l1hRes-1) {
									// If we're at the t1's corner then we must obtain the particular terrain2's resolution
									// as at corners there may be more than 1 t2 as neighbour candidates;
									// and the closest will be selected.
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									l2TerrainWorldPos = stitchToTerrains[l2StitchIndex].transform.position;
									l2WorldSize = stitchToTerrains[l2StitchIndex].terrainData.size;
									l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								}
								
								// Writes the blended heights into l1Heights[y,x] and into the
								// neighbour's cached array.
								StitchAdjustHeights(stitchToTerrains[l2StitchIndex].terrainData, y, x, l1EdgeHeight, offset, heightmapScale, l1Heights, l2Heights, l1Height, t1t2WorldPosHeightOffset, t2pos, l1TerrainWorldPosition, StitchEdgeDistance, l2TerrainWorldPos, l2WorldSize, l2hRes, StitchLandscapeWeight);								
								
							}

						}
						
					} else {
						
						// For RIGHT, columns run from the last column inward, so x == l1hRes-1
						// comes first and sets the edge height for the row.
						for (x=l1hRes-1; x>l1hRes-1-StitchEdgeDistance; x--) {

							// define t1 point and world pos
							l1Height = l1Heights[y,x];
							
							terrain1WorldPos.x = heightmapScale.x * x + terrain1Bounds.xMin;
							terrain1WorldPos.z = heightmapScale.z * y + terrain1Bounds.yMin;
							terrain1WorldPos.y = heightmapScale.y * l1Height + terrain1.transform.position.y;
							
							if (x==l1hRes-1) {
								l1EdgeHeight = l1Height;
								// world pos of t1's edge
								terrain1WorldEdgePos.x = terrain1Bounds.xMax;
								terrain1WorldEdgePos.z = terrain1WorldPos.z;
								terrain1WorldEdgePos.y = heightmapScale.y * l1EdgeHeight + terrain1.transform.position.y;
								l1TerrainWorldPosition = new Vector3(terrain1Bounds.xMax,0,terrain1WorldPos.z); 
							}
							
							// Offset counts steps in from the right edge; for example, resolution
							// 513 with x = 510 gives offset 2.
							offset = l1hRes-1 - x; 
							
							// The mirror point lies beyond xMax by the same number of steps, in
							// the same row.
							t2pos = new Vector3(terrain1Bounds.xMax + (offset * heightmapScale.z),0,terrain1WorldPos.z);

							coords.x = t2pos.x;
							coords.y = t2pos.z;

							l2IndexHold = -2;
							l2Dist = float.PositiveInfinity;
							l2DistHold = 0.0f;

							for (int l2=0; l2<stitchToTerrains.Length; l2++) {
								
								l2TerrainWorldPos = stitchToTerrains[l2].transform.position;
								l2WorldSize = stitchToTerrains[l2].terrainData.size;
								l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								Rect l2Bounds2 = new Rect(l2Bounds.xMin, l2Bounds.yMin, l2Bounds.width + tolerance, l2Bounds.height + tolerance);

								// Same corner rule as the LEFT branch: on the first and last rows
								// the nearest-origin candidate wins.
								if (y==0 || y==l1hRes-1) {
									if (l2Bounds2.Contains(coords)) {
										l2DistHold = DistanceBetweenTerrainOriginsSquared(ref terrain1Bounds, l2Bounds);
										if (l2DistHold < l2Dist) {
											l2Dist = l2DistHold;
											l2IndexHold = l2;
										}
										continue;
									}
								} else {
									if (l2Bounds2.Contains(coords)) {
										l2IndexHold = l2;
										break;
									}
								}
							}
							
							if (l2IndexHold >= 0) {
								
								l2StitchIndex = l2IndexHold;
								
								if (l2StitchIndex != l2Index) {
									
									if (l2Index >= 0 && l2Heights != null) {
										stitchToTerrains[l2Index].terrainData.SetHeightsDelayLOD(0, 0, l2Heights);
										l2Heights = null;
									}
									
									l2Heights = stitchToTerrains[l2StitchIndex].terrainData.GetHeights(0, 0, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution);
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									
									// Update the neighbour references of the terrains
									if (SetNeighbours) {
										UpdateNeighbours(landscape1, landscape2, terrain1, stitchToTerrains[l2StitchIndex], terrain1Edge);
									}
									
									l2Index = l2StitchIndex;
								}
								
								t1t2WorldPosHeightOffset = terrain1.transform.position.y - stitchToTerrains[l2StitchIndex].transform.position.y;
								
								if (y==0 || y==l1hRes-1) {
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									l2TerrainWorldPos = stitchToTerrains[l2StitchIndex].transform.position;
									l2WorldSize = stitchToTerrains[l2StitchIndex].terrainData.size;
									l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								}
								
								StitchAdjustHeights(stitchToTerrains[l2StitchIndex].terrainData, y, x, l1EdgeHeight, offset, heightmapScale, l1Heights, l2Heights, l1Height, t1t2WorldPosHeightOffset, t2pos, l1TerrainWorldPosition, StitchEdgeDistance, l2TerrainWorldPos, l2WorldSize, l2hRes, StitchLandscapeWeight);								
								
							}

							
						}
					}
					
				}
				
				// Flushes the edits for the last target terrain, which no switch has written out.
				if (l2Index >= 0 && l2Heights != null) {
					stitchToTerrains[l2Index].terrainData.SetHeightsDelayLOD(0, 0, l2Heights);
					l2Heights = null;
				}

				// terrain1 is written only after all neighbour flushes, using SetHeights rather
				// than the delayed variant.
				terrain1.terrainData.SetHeights(0, 0, l1Heights);
				stitched = true;
				
			} else {

				// TOP and BOTTOM walk every column and, within it, the rows from the edge inward.
				// The corners here are the first and last columns.
				for (x=0; x<l1hRes; x++) {
					
					if (terrain1Edge == "BOTTOM") {
						
						// For BOTTOM, y == 0 is visited first, so the edge height is set before
						// the inner rows of this column use it.
						for (y=0; y<StitchEdgeDistance; y++) {
							
							l1Height = l1Heights[y,x];
							
							terrain1WorldPos.x = heightmapScale.x * x + terrain1Bounds.xMin;
							terrain1WorldPos.z = heightmapScale.z * y + terrain1Bounds.yMin;
							terrain1WorldPos.y = heightmapScale.y * l1Height + terrain1.transform.position.y;
							
							if (y==0) {
								l1EdgeHeight = l1Height;
								// world pos of t1's edge
								terrain1WorldEdgePos.x = terrain1WorldPos.x;
								terrain1WorldEdgePos.z = terrain1Bounds.yMin;
								terrain1WorldEdgePos.y = heightmapScale.y * l1EdgeHeight + terrain1.transform.position.y;
								l1TerrainWorldPosition = new Vector3(terrain1WorldPos.x,0,terrain1Bounds.yMin); 
							}
							
							offset = y; 
							
							// The mirror point lies below yMin, at smaller world z, by offset
							// steps in the same column.
							t2pos = new Vector3(terrain1WorldPos.x,0,terrain1Bounds.yMin - (offset * heightmapScale.x));
							
							// test to see if the terrain2 point falls on any of the passed terrains.
							coords.x = t2pos.x;
							coords.y = t2pos.z;
							
							l2IndexHold = -2;
							l2Dist = float.PositiveInfinity;
							l2DistHold = 0.0f;

							for (int l2=0; l2<stitchToTerrains.Length; l2++) {
								
								l2TerrainWorldPos = stitchToTerrains[l2].transform.position;
								l2WorldSize = stitchToTerrains[l2].terrainData.size;
								l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								Rect l2Bounds2 = new Rect(l2Bounds.xMin, l2Bounds.yMin, l2Bounds.width + tolerance, l2Bounds.height + tolerance);

								// Corner columns pick the candidate with the nearest origin, as
								// the corner rows do in the LEFT/RIGHT branch.
								if (x==0 || x==l1hRes-1) {
									if (l2Bounds2.Contains(coords)) {
										l2DistHold = DistanceBetweenTerrainOriginsSquared(ref terrain1Bounds, l2Bounds);
										if (l2DistHold < l2Dist) {
											l2Dist = l2DistHold;
											l2IndexHold = l2;
										}
										continue;
									}
								} else {
									if (l2Bounds2.Contains(coords)) {
										l2IndexHold = l2;
										break;
									}
								}
							}
							
							if (l2IndexHold >= 0) {
								
								l2StitchIndex = l2IndexHold;
								
								if (l2StitchIndex != l2Index) {
									
									if (l2Index >= 0 && l2Heights != null) {
										stitchToTerrains[l2Index].terrainData.SetHeightsDelayLOD(0, 0, l2Heights);
										l2Heights = null;
									}
									
									l2Heights = stitchToTerrains[l2StitchIndex].terrainData.GetHeights(0, 0, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution);
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									
									// Update the neighbour references of the terrains
									if (SetNeighbours) {
										UpdateNeighbours(landscape1, landscape2, terrain1, stitchToTerrains[l2StitchIndex], terrain1Edge);
									}
									
									l2Index = l2StitchIndex;
								}
								
								t1t2WorldPosHeightOffset = terrain1.transform.position.y - stitchToTerrains[l2StitchIndex].transform.position.y;
								
								if (x==0 || x==l1hRes-1) {
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									l2TerrainWorldPos = stitchToTerrains[l2StitchIndex].transform.position;
									l2WorldSize = stitchToTerrains[l2StitchIndex].terrainData.size;
									l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								}
								
								StitchAdjustHeights(stitchToTerrains[l2StitchIndex].terrainData, y, x, l1EdgeHeight, offset, heightmapScale, l1Heights, l2Heights, l1Height, t1t2WorldPosHeightOffset, t2pos, l1TerrainWorldPosition, StitchEdgeDistance, l2TerrainWorldPos, l2WorldSize, l2hRes, StitchLandscapeWeight);								
								
							}

						}
						
					} else {
						
						// For TOP, rows run from the top row downward. Offset counts rows below
						// the top edge; for example, resolution 257 with y = 250 gives offset 6.
						for (y=l1hRes-1; y>l1hRes-1-StitchEdgeDistance; y--) {
							
							l1Height = l1Heights[y,x];
							
							terrain1WorldPos.x = heightmapScale.x * x + terrain1Bounds.xMin;
							terrain1WorldPos.z = heightmapScale.z * y + terrain1Bounds.yMin;
							terrain1WorldPos.y = heightmapScale.y * l1Height + terrain1.transform.position.y;

							if (y==l1hRes-1) {
								l1EdgeHeight = l1Height;
								// world pos of t1's edge
								terrain1WorldEdgePos.x = terrain1WorldPos.x;
								terrain1WorldEdgePos.z = terrain1Bounds.yMax;
								terrain1WorldEdgePos.y = heightmapScale.y * l1EdgeHeight + terrain1.transform.position.y;
								l1TerrainWorldPosition = new Vector3(terrain1WorldPos.x,0,terrain1Bounds.yMax); 
							}
							
							offset = l1hRes-1 - y; 
							
							// The mirror point lies beyond yMax by the same offset, in the same
							// column.
							t2pos = new Vector3(terrain1WorldPos.x,0,terrain1Bounds.yMax + (offset * heightmapScale.x));
							
							// test to see if the terrain2 point falls on any of the passed terrains.
							coords.x = t2pos.x;
							coords.y = t2pos.z;
							
							l2IndexHold = -2;
							l2Dist = float.PositiveInfinity;
							l2DistHold = 0.0f;

							for (int l2=0; l2<stitchToTerrains.Length; l2++) {
								
								l2TerrainWorldPos = stitchToTerrains[l2].transform.position;
								l2WorldSize = stitchToTerrains[l2].terrainData.size;
								l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								Rect l2Bounds2 = new Rect(l2Bounds.xMin, l2Bounds.yMin, l2Bounds.width + tolerance, l2Bounds.height + tolerance);

								if (x==0 || x==l1hRes-1) {
									if (l2Bounds2.Contains(coords)) {
										l2DistHold = DistanceBetweenTerrainOriginsSquared(ref terrain1Bounds, l2Bounds);
										if (l2DistHold < l2Dist) {
											l2Dist = l2DistHold;
											l2IndexHold = l2;
										}
										continue;
									}
								} else {
									if (l2Bounds2.Contains(coords)) {
										l2IndexHold = l2;
										break;
									}
								}
							}
							
							if (l2IndexHold >= 0) {
								
								l2StitchIndex = l2IndexHold;
								
								if (l2StitchIndex != l2Index) {
									
									if (l2Index >= 0 && l2Heights != null) {
										stitchToTerrains[l2Index].terrainData.SetHeightsDelayLOD(0, 0, l2Heights);
										l2Heights = null;
									}
									
									l2Heights = stitchToTerrains[l2StitchIndex].terrainData.GetHeights(0, 0, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution, stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution);
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									
									// Update the neighbour references of the terrains
									if (SetNeighbours) {
										UpdateNeighbours(landscape1, landscape2, terrain1, stitchToTerrains[l2StitchIndex], terrain1Edge);
									}
									
									l2Index = l2StitchIndex;
								}
								
								t1t2WorldPosHeightOffset = terrain1.transform.position.y - stitchToTerrains[l2StitchIndex].transform.position.y;
								
								if (x==0 || x==l1hRes-1) {
									l2hRes = stitchToTerrains[l2StitchIndex].terrainData.heightmapResolution;
									l2TerrainWorldPos = stitchToTerrains[l2StitchIndex].transform.position;
									l2WorldSize = stitchToTerrains[l2StitchIndex].terrainData.size;
									l2Bounds = Rect.MinMaxRect(l2TerrainWorldPos.x, l2TerrainWorldPos.z, l2TerrainWorldPos.x + l2WorldSize.x, l2TerrainWorldPos.z + l2WorldSize.z);
								}
								
								StitchAdjustHeights(stitchToTerrains[l2StitchIndex].terrainData, y, x, l1EdgeHeight, offset, heightmapScale, l1Heights, l2Heights, l1Height, t1t2WorldPosHeightOffset, t2pos, l1TerrainWorldPosition, StitchEdgeDistance, l2TerrainWorldPos, l2WorldSize, l2hRes, StitchLandscapeWeight);
								
							}
						}
					}
				}

				// Flushes the edits for the last target terrain before terrain1 is written.
				if (l2Index >= 0 && l2Heights != null) {
					stitchToTerrains[l2Index].terrainData.SetHeightsDelayLOD(0, 0, l2Heights);
					l2Heights = null;
				}

				terrain1.terrainData.SetHeights(0, 0, l1Heights);
				stitched = true;
				
			}
		}
	// Stays false unless one branch reached terrain1's write-back.
	return stitched;
	}
	
	
	/// <summary>
	/// Squared distance between the min corners of the two rectangles. It is only used to compare
	/// candidates, so no square root is taken; origins (0,0) and (1000,0) give 1,000,000.
	/// </summary>
	private static float DistanceBetweenTerrainOriginsSquared(ref Rect terrain1Bounds, Rect l2TerrainBounds) {
		return (
		(terrain1Bounds.xMin - l2TerrainBounds.xMin) * (terrain1Bounds.xMin - l2TerrainBounds.xMin) + 
		(terrain1Bounds.yMin - l2TerrainBounds.yMin) * (terrain1Bounds.yMin - l2TerrainBounds.yMin));
	}
	
	
	/// <summary>
	/// Sets Unity neighbour references on both terrains. On each terrain, the side facing the
	/// stitch gets the other terrain, and the other three sides are looked up in that terrain's own
	/// landscape. Nothing happens if any of the four objects is null, and the edge name is matched
	/// case-insensitively.
	/// </summary>
	private static void UpdateNeighbours(LBLandscape landscape1, LBLandscape landscape2, Terrain l1Terrain, Terrain l2Terrain, string l1TerrainEdge) {
		
		if (landscape1 != null && landscape2 != null && l1Terrain != null && l2Terrain != null) {
			
			Terrain l1TerrainLeft = null;
			Terrain l1TerrainRight = null;
			Terrain l1TerrainTop = null;
			Terrain l1TerrainBottom = null;
			
			switch(l1TerrainEdge.ToUpper()) {
			case "LEFT":
				// l2 neighbours l1 in west/left on l1 side and east/right on l2 side
				l1TerrainLeft = l2Terrain;
				l1TerrainRight = landscape1.GetTerrainNeighbour(l1Terrain,"RIGHT");
				l1TerrainTop = landscape1.GetTerrainNeighbour(l1Terrain,"TOP");
				l1TerrainBottom = landscape1.GetTerrainNeighbour(l1Terrain,"BOTTOM");
				break;
			case "RIGHT":
				// l2 neighbours l1 in east/right on l1 side and west/left on l2 side
				l1TerrainLeft = landscape1.GetTerrainNeighbour(l1Terrain,"LEFT");
				l1TerrainRight = l2Terrain;
				l1TerrainTop = landscape1.GetTerrainNeighbour(l1Terrain,"TOP");
				l1TerrainBottom = landscape1.GetTerrainNeighbour(l1Terrain,"BOTTOM");				
				break;
			case "TOP":
				// l2 neighbours l1 in north/top on l1 side and south/bottom on l2 side
				l1TerrainLeft = landscape1.GetTerrainNeighbour(l1Terrain,"LEFT");
				l1TerrainRight = landscape1.GetTerrainNeighbour(l1Terrain,"RIGHT");
				l1TerrainTop = l2Terrain;
				l1TerrainBottom = landscape1.GetTerrainNeighbour(l1Terrain,"BOTTOM");				
				break;
			case "BOTTOM":
				// l2 neighbours l1 in south/bottom on l1 side and north/top on l2 side
				l1TerrainLeft = landscape1.GetTerrainNeighbour(l1Terrain,"LEFT");
				l1TerrainRight = landscape1.GetTerrainNeighbour(l1Terrain,"RIGHT");
				l1TerrainTop = landscape1.GetTerrainNeighbour(l1Terrain,"TOP");
				l1TerrainBottom = l2Terrain;
				break;
			default:
				break;
			}

			// Unity's SetNeighbors takes left, top, right and bottom, in that order.
			l1Terrain.SetNeighbors(l1TerrainLeft,l1TerrainTop,l1TerrainRight,l1TerrainBottom);

			Terrain l2TerrainLeft = null;
			Terrain l2TerrainRight = null;
			Terrain l2TerrainTop = null;
			Terrain l2TerrainBottom = null;

			// same for other landscape
			switch(l1TerrainEdge.ToUpper()) {
			case "LEFT":
				l2TerrainLeft = landscape2.GetTerrainNeighbour(l2Terrain,"LEFT");
				l2TerrainRight = l1Terrain;
				l2TerrainTop = landscape2.GetTerrainNeighbour(l2Terrain,"TOP");
				l2TerrainBottom = landscape2.GetTerrainNeighbour(l2Terrain,"BOTTOM");
				break;
			case "RIGHT":
				l2TerrainLeft = l1Terrain;
				l2TerrainRight = landscape2.GetTerrainNeighbour(l2Terrain,"RIGHT");
				l2TerrainTop = landscape2.GetTerrainNeighbour(l2Terrain,"TOP");
				l2TerrainBottom = landscape2.GetTerrainNeighbour(l2Terrain,"BOTTOM");				
				break;
			case "TOP":
				l2TerrainLeft = landscape2.GetTerrainNeighbour(l2Terrain,"LEFT");
				l2TerrainRight = landscape2.GetTerrainNeighbour(l2Terrain,"RIGHT");
				l2TerrainTop = landscape2.GetTerrainNeighbour(l2Terrain,"TOP");
				l2TerrainBottom = l1Terrain;				
				break;
			case "BOTTOM":
				l2TerrainLeft = landscape2.GetTerrainNeighbour(l2Terrain,"LEFT");
				l2TerrainRight = landscape2.GetTerrainNeighbour(l2Terrain,"RIGHT");
				l2TerrainTop = l1Terrain;
				l2TerrainBottom = landscape2.GetTerrainNeighbour(l2Terrain,"BOTTOM");
				break;
			default:
				break;
			}

			l2Terrain.SetNeighbors(l2TerrainLeft,l2TerrainTop,l2TerrainRight,l2TerrainBottom);
			
		}
	}
	
	
	/// <summary>
	/// Blends one terrain1 sample and its mirrored neighbour sample toward a shared seam height,
	/// easing by distance from the seam. Heights are compared in terrain1's normalised units.
	/// Neighbour heights are read by normalised position, divided by the neighbour's height and
	/// shifted by the origin difference, then shifted back before being stored. t2WorldEdgePos is
	/// the seam point in the same row or column.
	/// </summary>
	private static void StitchAdjustHeights(TerrainData t2Data, int t1Z, int t1X, float t1EdgeHeight, int t1EdgeOffset, 
	Vector3 t1HeightmapScale, float[,] t1HeightMap, float[,] t2HeightMap, float t1Height, float t1t2WorldPosHeightOffset, Vector3 t2WorldPos, 
		Vector3 t2WorldEdgePos, int edgeWidth, Vector3 l2TerrainWorldPosition, Vector3 l2TerrainSize, int t2HeightmapResolution,
		float StitchLandscapeWeight) {
		
		float t2Height = 0.0f;
		float t2EdgeValue = 0.0f;
		float blendedEdgeHeight = 0.0f;
		float d1 = 0.0f;

		float t2ValueZ = 0.0f;
		float t2ValueX = 0.0f;
		float t2EdgeValueZ = 0.0f;
		float t2EdgeValueX = 0.0f;

		int t2Z = 0;
		int t2X = 0;

		// Normalised 0..1 position of the mirrored point on the neighbour; for example, 250 m into
		// a 1000 m terrain gives 0.25.
		t2ValueX = ((t2WorldPos.x - l2TerrainWorldPosition.x) / l2TerrainSize.x);
		t2ValueZ = ((t2WorldPos.z - l2TerrainWorldPosition.z) / l2TerrainSize.z);

		t2EdgeValueX = ((t2WorldEdgePos.x - l2TerrainWorldPosition.x) / l2TerrainSize.x);
		t2EdgeValueZ = ((t2WorldEdgePos.z - l2TerrainWorldPosition.z) / l2TerrainSize.z);
		
		// position in heightmap data
		t2X = Mathf.RoundToInt(t2ValueX * (t2HeightmapResolution-1));
		t2Z = Mathf.RoundToInt(t2ValueZ * (t2HeightmapResolution-1));

		// GetInterpolatedHeight returns height in world units above the terrain's base, so
		// dividing by size.y gives a 0..1 value.
		t2Height = t2Data.GetInterpolatedHeight(t2ValueX, t2ValueZ) / l2TerrainSize.y;
		t2EdgeValue = t2Data.GetInterpolatedHeight(t2EdgeValueX, t2EdgeValueZ) / l2TerrainSize.y;
		
		// The origin difference expressed in terrain1's normalised units. For example, with
		// terrain1 100 m above the neighbour and both 1000 m high, the offset is 0.1. A neighbour
		// value of 0.5 (500 m) then becomes 0.4, its height measured from terrain1's base, and
		// Clamp01 keeps it within the heightmap range.
		float normalisedHeightOffset = t1t2WorldPosHeightOffset / t1HeightmapScale.y;
		t2Height = Mathf.Clamp01(t2Height - normalisedHeightOffset);
		t2EdgeValue = Mathf.Clamp01(t2EdgeValue - normalisedHeightOffset);
		
		// Shared seam height: weight 0 keeps terrain1's edge, 1 takes the neighbour's, and 0.5
		// takes the midpoint, so edges of 0.4 and 0.6 give 0.5.
		blendedEdgeHeight = Mathf.Lerp(t1EdgeHeight, t2EdgeValue, StitchLandscapeWeight);
		
		// Fraction of the band crossed: 0 at the seam, approaching 1 at the inner limit.
		float w = ((float)t1EdgeOffset/edgeWidth);
		
		// Equal to (1 - w)², an ease that is 1 at the seam and falls off quickly. With band 10 and
		// offset 5 the fraction 0.5 becomes 0.25, so each side keeps 75% of its own height there.
		w = (w * (w - 2.0f) + 1.0f);
		
		// At the seam (offset 0, w = 1) both sides take blendedEdgeHeight, which is what makes the
		// two edges meet.
		d1 = Mathf.Lerp(t1Height, blendedEdgeHeight, w);
		
		float d2 = Mathf.Lerp(t2Height, blendedEdgeHeight, w);
		
		t1HeightMap[t1Z, t1X] = d1;
		
		// The neighbour value is shifted back to its own base and clamped before being stored at
		// the rounded sample.
		t2HeightMap[t2Z, t2X] = Mathf.Clamp01(d2 + normalisedHeightOffset);

	}
	
	
	#endregion StitchTerrainEdge(...)
	
	#endregion
	
	
	#region GetHeight(...)
	
	
	// relative terrain height - point
	/// <summary>
	/// Get Height.
	/// </summary>
	/// <param name="landscape">Landscape (Clone Landscape Detail)</param>
	/// <param name="point">point on terrain in terrain coordinates</param>
	/// <param name="normalise">whether to normalise the height returned</param>
	/// <returns>The height.</returns>
	public static float GetHeight(LBLandscape landscape, Vector2 point, bool normalise = true) {
		
		// Finds the first child terrain whose square contains the point (world x and z in point.x
		// and point.y) and samples its interpolated height. Returns 0 if no terrain contains the
		// point. Each terrain is treated as square using size.x for both sides, and the 0.005
		// slack admits points on the far edges.
		float height = 0.0f;
		
		Terrain[] ts;
		TerrainData tData;
		Vector3 tPosition;
		
		float terrainSize = 0.0f;
		float terrainHeight = 0.0f;
		
		if (landscape != null) {
			
			Rect tBounds;
			
			GameObject landGameObject = landscape.gameObject;
			
			if (landGameObject != null) {
				
				ts = landGameObject.GetComponentsInChildren<Terrain>();
				
				if (ts != null) {

					for (int t=0; t<ts.Length; t++) {
						
						tData = ts[t].terrainData;
						tPosition = ts[t].transform.position;
						terrainSize = tData.size.x;
						
						terrainHeight = tData.size.y;
						
						tBounds = Rect.MinMaxRect(tPosition.x, tPosition.z, tPosition.x + terrainSize + 0.005f, tPosition.z + terrainSize + 0.005f);
						if (tBounds.Contains(point)) {
							
							float x = Mathf.InverseLerp(tPosition.x, tPosition.x + terrainSize, point.x);
							float y = Mathf.InverseLerp(tPosition.z, tPosition.z + terrainSize, point.y);

							// With normalise, the height is divided by size.y to give 0..1;
							// otherwise it is in world units above the terrain's base.
							if (normalise) {
								height = tData.GetInterpolatedHeight(x, y) / terrainHeight; 
							} else {
								height = tData.GetInterpolatedHeight(x, y);
							}
							// First match wins, so a point on a shared border reads the earlier
							// terrain in child order.
							break;
						}
					
					}
				
				} else {
					Debug.LogError("LBLandscapeTerrain.GetHeight - no terrains attached to selected landscape");
				}
				
			} else {
				Debug.LogError("LBLandscapeTerrain.GetHeight - landscape parent gameobject is null");
			}
			
		} else {
			Debug.LogError("LBLandscapeTerrain.GetHeight - landscape script object is null");
		}
		
		return height;
	}
	
	
	#endregion GetHeight
	
	
	#region SetHeight(...)
	
	// relative terrain Set Height - heightmapX, heightmapY
	/// <summary>
	/// Set Height.
	/// </summary>
	/// <param name="landscape">Landscape (Clone Landscape Detail)</param>
	/// <param name="point">point on terrain in terrain coordinates</param>
	/// <param name="heightmapX">heightmap X coordinate </param>
	/// <param name="heightmapY">heightmapY Y coordinate </param>
	/// <param name="height">height - normalised between 0.0f and 1.0f</param>
	/// <param name="showErrors">whether to show error messages</param>
	public static void SetHeight(LBLandscape landscape, Vector2 point, int heightmapX, int heightmapY, float height, bool showErrors = false) {
		
		// Writes one heightmap sample, but only on child terrains where point rounds to exactly
		// (heightmapX, heightmapY); other terrains are skipped. The loop does not stop at a match,
		// so every terrain meeting the test is written. A height outside 0..1 or a null landscape
		// returns silently.
		Terrain[] ts;
		TerrainData tData;
		Vector3 tPosition;
		
		int hRes = 0;
		
		float terrainSize = 0.0f;
		
		// A 1x1 array, so SetHeightsDelayLOD writes a single sample.
		float[,] height2D = new float[1,1];
		height2D[0,0] = height;
		
		if (landscape != null) {
			
			if (height >= 0.0f && height <= 1.0f) {

				if (landscape != null) {

					float currentHeight = 0.0f;
					Rect tBounds;

					GameObject landGameObject = landscape.gameObject;

					if (landGameObject != null) {

						ts = landGameObject.GetComponentsInChildren<Terrain>();

						if (ts != null) {

							for (int t=0; t<ts.Length; t++) {

								tData = ts[t].terrainData;
								tPosition = ts[t].transform.position;
								terrainSize = tData.size.x;
								hRes = tData.heightmapResolution;

								tBounds = Rect.MinMaxRect(tPosition.x, tPosition.z, tPosition.x + terrainSize, tPosition.z + terrainSize);

								// The bounds are inclusive on all sides, so a point on a shared
								// border tests against both terrains.
								if (point.x >= tBounds.xMin && point.x <= tBounds.xMax &&
									point.y >= tBounds.yMin && point.y <= tBounds.yMax) {

									float x = Mathf.InverseLerp(tPosition.x, tPosition.x + terrainSize, point.x);
									float y = Mathf.InverseLerp(tPosition.z, tPosition.z + terrainSize, point.y);

									// Rounds to the nearest sample; at resolution 513, a
									// normalised 0.5 gives 256.
									int xLocation = Mathf.RoundToInt(x * (hRes - 1));
									int yLocation = Mathf.RoundToInt(y * (hRes - 1));

									if(xLocation == heightmapX && yLocation == heightmapY)
									{
										if (showErrors) {
											currentHeight = tData.GetInterpolatedHeight(x, y);
											Debug.Log("SetHeight: " + ts[t].name + " x,y:" + xLocation.ToString() + "," + yLocation.ToString() + " h:" + currentHeight.ToString() + " new h:" + (height*2000.0f).ToString());		
										}
										// xLocation is the column base and yLocation the row base;
										// the LOD refresh is deferred.
										tData.SetHeightsDelayLOD(xLocation, yLocation, height2D);

									}
								}

							}

						} else if (showErrors) {
							Debug.LogError("LBLandscapeTerrain.SetHeight - no terrains attached to selected landscape");
						}

					} else if (showErrors) {
						Debug.LogError("LBLandscapeTerrain.SetHeight - landscape parent gameobject is null");
					}

				} else if (showErrors) {
					Debug.LogError("LBLandscapeTerrain.SetHeight - landscape script object is null");
				}
				
			}
			
		}
		
	}
	
	
	#endregion SetHeight
	
	
	#region GetTerrainHeightRange(...)
	
	/// <summary>
	/// Scans every sample for the minimum and maximum, returned as x = min and y = max. Results
	/// that are not normalised are scaled by size.y to world units. A null tData returns (+∞, −∞).
	/// Uses the shared static heightmapResolution and height, and resets height to 0 afterward.
	/// </summary>
	public static Vector2 GetTerrainHeightRange(TerrainData tData, bool isNormalised) {
		
		// Starting at +∞ and −∞ makes the first sample become both the min and the max.
		Vector2 heightRange = new Vector2(float.PositiveInfinity, float.NegativeInfinity);
		
		if (tData != null) {
			
			heightmapResolution = tData.heightmapResolution;
			float terrainHeight = tData.size.y;
			
			height = 0.0f;
			float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
			
			for (int z=0; z < heightmapResolution; ++z) {
				for (int x=0; x < heightmapResolution; ++x) {
					
					height = heights[x, z];

					if (!isNormalised) {
						height *= terrainHeight;
					}
					
					heightRange.x = Mathf.Min (heightRange.x, height);
					heightRange.y = Mathf.Max (heightRange.y, height);
				}
			}

			height = 0.0f;
		}
		
		return heightRange;
	}
	
	#endregion GetTerrainHeightRange(...)
	
	
	#region GetSlope(...)
	
	
	// relative terrain height - point
	/// <summary>
	/// Get Slope.
	/// </summary>
	/// <param name="landscape">Landscape (Clone Landscape Detail)</param>
	/// <param name="point">point on terrain in terrain coordinates</param>
	/// <returns>The slope.</returns>
	public static float GetSlope(LBLandscape landscape, Vector2 point) {
		
		// Returns the steepness from the last child terrain containing the point, since the loop
		// does not break; returns 0 if none contains it. Unity's GetSteepness takes normalised
		// coordinates and returns degrees.
		float slope = 0.0f;
		
		Terrain[] ts;
		TerrainData tData;
		Vector3 tPosition;
		
		float terrainSize = 0.0f;
		float terrainHeight = 0.0f;
		
		if (landscape != null) {
			
			Rect tBounds;
			
			GameObject landGameObject = landscape.gameObject;
			
			if (landGameObject != null) {
				
				ts = landGameObject.GetComponentsInChildren<Terrain>();
				
				if (ts != null) {
					
					for (int t=0; t<ts.Length; t++) {
						
						tData = ts[t].terrainData;
						tPosition = ts[t].transform.position;
						terrainSize = tData.size.x;
						terrainHeight = tData.size.y;
						
						
						tBounds = Rect.MinMaxRect (tPosition.x, tPosition.z, tPosition.x + terrainSize + 0.005f, tPosition.z + terrainSize + 0.005f);
						if (tBounds.Contains (point)) {
							
							float x = Mathf.InverseLerp (tPosition.x, tPosition.x + terrainSize, point.x);
							float y = Mathf.InverseLerp (tPosition.z, tPosition.z + terrainSize, point.y);
							
							slope = tData.GetSteepness (x, y);
							
						}
						
					}
					
				} else {
					Debug.LogError ("LBLandscapeTerrain.GetSlope - no terrains attached to selected landscape");
				}
				
			} else {
				Debug.LogError ("LBLandscapeTerrain.GetSlope - landscape parent gameobject is null");
			}
			
		} else {
			Debug.LogError ("LBLandscapeTerrain.GetSlope - landscape script object is null");
		}
		
		return slope;
	}
	
	
	#endregion
	
	
	#region Normalise(...)
	
	/// <summary>
	/// Maps a to 0 and b to 1 linearly, without clamping: x = 5 with a = 0 and b = 10 gives 0.5,
	/// and x = 15 gives 1.5. An empty or reversed range returns 0 rather than dividing by zero or
	/// flipping.
	/// </summary>
	public static float Normalise (float x, float a, float b) {
		if (b <= a)  {return 0.0f;}
		else {return (x - a) * (1.0f / (b - a));}
	}
	
	#endregion Normalise(...)
	
	#region SmoothingAlgorithm
	
	/// <summary>
	/// Values are explicit and None is 99, so any stored or compared integer must use these
	/// numbers.
	/// </summary>
	public enum SmoothingAlgorithm {
		UnweightedSlidingAverage = 0,
		LayerFilterMap = 1,
		None = 99
	};
	
	#endregion SmoothingAlgorithm

}
