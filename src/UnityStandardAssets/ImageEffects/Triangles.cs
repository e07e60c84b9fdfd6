/*
 * Builds and caches meshes in which every cell of a totalWidth by totalHeight grid becomes one
 * separate triangle, for a vertex shader that places the vertices itself. GetMeshes returns the
 * static cache when every mesh exists and the cell count is unchanged. Otherwise it rebuilds,
 * splitting the cells into meshes of at most 21666 triangles, each filled by GetMesh. Cleanup
 * destroys whatever is cached. All state is static, so every caller shares one cache.
 */
using UnityEngine;
namespace UnityStandardAssets.ImageEffects
{
    class Triangles
    {
        static int currentTris;
        static Mesh[] meshes = null;

        /// <summary>
        /// True only when the array exists and no slot is null, so a partly destroyed cache counts
        /// as missing and gets rebuilt.
        /// </summary>
        static bool HasMeshes()
        {
            if (meshes == null)
                return false;
            for (var i = 0; i < meshes.Length; i++)
                if (null == meshes[i])
                    return false;
            return true;
        }

        static void Cleanup()
        {
            if (meshes == null)
                return;
            for (var i = 0; i < meshes.Length; i++)
            {
                if (null != meshes[i])
                {
                    Object.DestroyImmediate(meshes[i]);
                    meshes[i] = null;
                }
            }
            meshes = null;
        }

        /// <summary>
        /// Example: 200 by 150 gives 30000 cells, so CeilToInt(30000 / 21666) = 2 meshes, the first
        /// with 21666 triangles and the second with 8334.
        /// </summary>
        static Mesh[] GetMeshes(int totalWidth, int totalHeight)
        {
            if (HasMeshes() && currentTris == totalWidth * totalHeight)
                return meshes;
            Cleanup();

            int maxTris = 21666; // quads per mesh (approximately)
            int totalQuads = totalWidth * totalHeight;
            currentTris = totalQuads;
            int meshCount = Mathf.CeilToInt((1.0f * totalQuads) / (1.0f * maxTris));
            meshes = new Mesh[meshCount];

            int tris = 0;
            int meshIndex = 0;
            for (tris = 0; tris < totalQuads; tris += maxTris)
            {
                // The clamp limits the last chunk to whatever cells remain.
                var trisCount = Mathf.FloorToInt(Mathf.Clamp(totalQuads - tris, 0, maxTris));
                meshes[meshIndex] = GetMesh(trisCount, tris, totalWidth, totalHeight);
                meshIndex++;
            }
            return meshes;
        }

        /// <summary>
        /// triOffset is the grid index of this chunk's first cell, so cell numbering carries on
        /// across meshes.
        /// </summary>
        static Mesh GetMesh(int triCount, int triOffset, int totalWidth, int totalHeight)
        {
            var mesh = new Mesh();
            // DontSave keeps the mesh out of scene saving, so only Cleanup releases it.
            mesh.hideFlags = HideFlags.DontSave;
            var verts = new Vector3[triCount * 3];
            var vertCoords = new Vector2[triCount * 3];
            var tUV = new Vector2[triCount * 3];
            var tTriangles = new int[triCount * 3];

            for (int i = 0; i < triCount; ++i)
            {
                var i3 = i * 3;
                var index = triOffset + i;
                // Column over width and row over height, both in [0,1); with width 4, index 6
                // gives x = 0.5 and row 1.
                var x = Mathf.Floor(index % totalWidth) / totalWidth;
                var y = Mathf.Floor(index / totalWidth) / totalHeight;
                var center = new Vector3(x * 2 - 1, y * 2 - 1, 1.0f);

                // Actual vertex positions don't matter since VS computes positions.
                // Need to specify something to get bounds right, use triangle centers. 
                verts[i3 + 0] = center;
                verts[i3 + 1] = center;
                verts[i3 + 2] = center;

                // The three corner coordinates let the shader tell the vertices of one triangle
                // apart, since their positions are identical.
                vertCoords[i3 + 0] = new Vector2(0.0f, 0.0f);
                vertCoords[i3 + 1] = new Vector2(1.0f, 0.0f);
                vertCoords[i3 + 2] = new Vector2(0.0f, 1.0f);

                // For visualizaton
                tUV[i3 + 0] = new Vector2(x, y);
                tUV[i3 + 1] = new Vector2(x, y);
                tUV[i3 + 2] = new Vector2(x, y);

                // Indices are sequential, so no vertex is shared between triangles.
                tTriangles[i3 + 0] = i3 + 0;
                tTriangles[i3 + 1] = i3 + 1;
                tTriangles[i3 + 2] = i3 + 2;
            }
            mesh.vertices = verts;
            mesh.triangles = tTriangles;
            mesh.uv = vertCoords;
            mesh.uv2 = tUV;

            return mesh;
        }
    }
}
