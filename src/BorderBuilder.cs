/*
 * Builds a closed ribbon mesh along a loop of points. Each segment from one point to the next
 * becomes a quad offset by width to either side, with each corner's offset averaged between the
 * two segments that meet there. Normals face up, and U runs from 0 to 1 around the loop.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BorderBuilder
{
	public static Mesh BuildMesh( IList<Vector3> positions, float width )
	{
		// Set up vertices, normals and UV's
		int count = positions.Count;

		int vertCount = count * 4;
		Vector3[] vertices = Memory.NewArray<Vector3>( vertCount );
		Vector2[] uvs = Memory.NewArray<Vector2>( vertCount );
		Vector3[] normals = Memory.NewArray<Vector3>( vertCount );

		
		// Set up triangles
		const int szQuad = 2 * 3;				// 2 triangles of 3 vertices	
		int szTriangles = count * szQuad;
		int[] triangles = Memory.NewArray<int>( szTriangles );
		
		// Each quad uses vertices j to j+3, split into the triangles (j, j+1, j+3) and (j+1, j+2,
		// j+3).
		int j = 0, k = 0;
		while( k < szTriangles )
		{
			triangles[ k ] = j;
			triangles[ k + 1 ] = j + 1;
			triangles[ k + 2 ] = j + 3;
			
			triangles[ k + 3 ] = j + 1;
			triangles[ k + 4 ] = j + 2;
			triangles[ k + 5 ] = j + 3;
			
			k += szQuad;
			j += 4;
		}
		
		Vector3 normal = Vector3.up;
		Vector3 lastSize = Vector3.zero;
		Vector3 lastPos = Vector3.zero;

		// Build mesh
		for( int i0th = -1; i0th <= count; ++i0th )
		{
			int i = i0th;
			Vector3 pos = positions[ MathfExt.Repeat( i, count ) ];
			Vector3 nextPos = positions[ MathfExt.Repeat( i+1, count ) ];
			
			Vector3 size = GetSize( pos, lastPos, normal, width );
			Vector3 nextSize = GetSize( nextPos, pos, normal, width );
			
			Vector3 smoothSize = Vector3.Lerp( size, nextSize, 0.5f );
			
			if( i0th > 0 )
			{
				int j0th = ( i0th - 1 ) * 4;
				
				vertices[ j0th ] = lastPos + lastSize;
				vertices[ j0th + 1 ] = lastPos - lastSize;
				vertices[ j0th + 2 ] = pos - smoothSize;
				vertices[ j0th + 3 ] = pos + smoothSize;
				
				normals[ j0th ] = normal;
				normals[ j0th + 1 ] = normal;
				normals[ j0th + 2 ] = normal;
				normals[ j0th + 3 ] = normal;
				
				float u = ( i0th - 1 ) / ( float ) count;
				float u1 = i0th / ( float ) count;

				uvs[ j0th ].Set( u, 1 );
				uvs[ j0th + 1 ].Set( u, 0 );
				uvs[ j0th + 2 ].Set( u1, 0 );
				uvs[ j0th + 3 ].Set( u1, 1 );
			}
			
			lastPos = pos;
			lastSize = smoothSize;
		}

		var border = Memory.New<Mesh>();
		border.name = "Border";
		border.vertices = vertices;
		border.uv = uvs;
		border.normals = normals;
		border.triangles = triangles;
		border.RecalculateBounds();
		border.RecalculateTangents();

		return border;
	}
	
	private static Vector3 GetSize( Vector3 pos, Vector3 lastPos, Vector3 normal, float width )
	{
		// The segment direction crossed with down gives a horizontal perpendicular, so +size and
		// -size lie on opposite sides of the path.
		Vector3 dir = Vector3.Cross( pos - lastPos, -normal ).normalized;
		Vector3 size = dir * width;
		return size;
	}
}
