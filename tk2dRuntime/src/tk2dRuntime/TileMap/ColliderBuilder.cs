/*
 * Generates collision meshes for a tile map, and does any work only when
 * CDralaviaAppInfo.IsInEditor() reports the editor. Build walks each layer that has collider
 * generation switched on and hands every non-empty chunk to BuildForChunk, along with the tile
 * coordinates where that chunk starts. BuildForChunk gathers each tile's box or mesh collider
 * shape into one local-space vertex and index list. It then welds vertices that lie within the
 * map's weld tolerance and drops triangle pairs that become identical after welding. The result is
 * installed on the chunk's MeshCollider; a chunk that yields no vertices has its collider data
 * destroyed instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
    public static class ColliderBuilder
    {
        // helper for generating colliders
        public static void Build(tk2dTileMap tileMap)
        {
            if(CDralaviaAppInfo.IsInEditor())
            {
                int numLayers = tileMap.Layers.Length;
                for (int layerIdx = 0; layerIdx < numLayers; ++layerIdx)
                {
                    Layer layer = tileMap.Layers[layerIdx];
                    // layerIdx reads the runtime Layers and tileMap.data.Layers in step; a skipped
                    // layer keeps whatever collider data its chunks already have.
                    if (layer.IsEmpty || tileMap.data.Layers[layerIdx].generateCollider == false)
                        continue;
                    for (int iy = 0; iy < layer.numRows; ++iy)
                    {
                        // Chunk indices become tile coordinates: with divY 32, chunk row 2 starts
                        // at tile row 64, which later decides the row parity for staggered
                        // offsets.
                        int baseY = iy * layer.divY;
                        for (int ix = 0; ix < layer.numColumns; ++ix)
                        {
                            int baseX = ix * layer.divX;
                            SpriteChunk chunk = layer.GetChunk(ix, iy);
                            if (chunk.IsEmpty)
                                continue;
                            BuildForChunk(tileMap, chunk, baseX, baseY);
                        }
                    }
                }
            }
        }
        
        public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, int baseX, int baseY)
        {
            if(CDralaviaAppInfo.IsInEditor())
            {
                // It's a collider - sprites are built in local space
                Vector3[] vertices = new Vector3[0];
                int[] indices = new int[0];
                BuildLocalMeshForChunk(tileMap, chunk, baseX, baseY, ref vertices, ref indices);
                // More than six indices means at least three triangles; a single box already gives
                // 24, so every box tile is welded, while a mesh shape of one or two triangles is
                // kept as built.
                if (indices.Length > 6) {
                    vertices = WeldVertices(vertices, ref indices, tileMap);
                    indices = RemoveDuplicateFaces(indices);
                }
                if (vertices.Length > 0)
                {
                    if (chunk.colliderMesh != null)
                    {
                        // The previous collider mesh is destroyed before a new one is fetched from
                        // GetOrCreateMesh, so a rebuild starts from a fresh mesh.
                        UnityEngine.Object.DestroyImmediate(chunk.colliderMesh);
                        chunk.colliderMesh = null;
                    }
                    if (chunk.meshCollider == null)
                    {
                        // Reuses a MeshCollider already on the chunk object and adds one only when
                        // none is found.
                        chunk.meshCollider = chunk.gameObject.GetComponent<MeshCollider>();
                        if (chunk.meshCollider == null) {
                            chunk.meshCollider = chunk.gameObject.AddComponent<MeshCollider>();
                        }
                    }
                    
                    chunk.colliderMesh = tileMap.GetOrCreateMesh();
                    // Vertices are assigned before triangles so every index already refers to an
                    // existing vertex when the triangles are set.
                    chunk.colliderMesh.vertices = vertices;
                    chunk.colliderMesh.triangles = indices;
                    chunk.colliderMesh.RecalculateBounds();
                    if(tileMap.serializeRenderData)
                        chunk.mesh.RecalculateNormals();
                    
                    chunk.meshCollider.sharedMesh = chunk.colliderMesh;
                }
                else {
                    // Reached when every tile in the chunk is empty, out of range or backed by a
                    // prefab.
                    chunk.DestroyColliderData(tileMap); //destroy collider data if no colliders found
                }
            }
        }
        
        private static void BuildLocalMeshForChunk(tk2dTileMap tileMap, SpriteChunk chunk, int baseX, int baseY, ref Vector3[] vertices, ref int[] indices)
        {
            if(CDralaviaAppInfo.IsInEditor())
            {
                var _vertices = new List<Vector3>();
                var _indices = new List<int>();
                int numSpriteDefinitions = tileMap.spriteCollection.spriteDefinitions.Length;
                Vector3 tileSize = tileMap.data.tileSize;
                var _tilePrefabs = tileMap.data.tilePrefabs;
                float tileOffsetX, tileOffsetY;
                tileMap.data.GetTileOffset(out tileOffsetX, out tileOffsetY);
                
                int[] _spriteIds = chunk.spriteIds;
                int[] orientations = chunk.spriteOrientations;
                for (int iy = 0; iy < tileMap.partitionSizeY; ++iy)
                {
                    // Odd tile rows, counted across the whole map through baseY, are shifted by
                    // tileOffsetX tiles: with tileOffsetX 0.5, row 3 places column ix at x =
                    // tileSize.x * (ix + 0.5), while even rows get no shift.
                    float xOffset = ((baseY + iy) & 1) * tileOffsetX;
                    for (int ix = 0; ix < tileMap.partitionSizeX; ++ix)
                    {
                        // place tile
                        int currSprIdx = ix + iy * tileMap.partitionSizeX;
                        int spriteId = _spriteIds[currSprIdx];
                        int spriteOrientation = orientations[currSprIdx];
                        Vector3 basePos = new Vector3(tileSize.x * (ix + xOffset), tileSize.y * iy, 0);
                        
                        // The spacing factor scales only the tile origin; the collider shape added
                        // to it keeps its own size.
                        basePos *= tileMap.m_SpacingFactor;
                        
                        // Negative or too-large ids are skipped before they can index the prefab
                        // table or the remapping table.
                        if (spriteId < 0 || spriteId >= numSpriteDefinitions)
                            continue;
                        
                        // Ignore tiles with prefabs
                        if (_tilePrefabs[spriteId] != null)
                            continue;
                        
                        var sprite = tileMap.spriteCollection.spriteDefinitions[tileMap.SpriteDefinitionRemapping[spriteId]];
                        // indicesBase is the count of vertices gathered so far, so each shape's
                        // local indices are shifted to point at its own vertices.
                        int indicesBase = _vertices.Count;
                        
                        // A box stores its center in colliderVertices[0] and its half-size in
                        // colliderVertices[1]; the orientation flags are not applied on this path.
                        if(sprite.colliderType == tk2dSpriteDefinition.ColliderType.Box) {
                            Vector3 pCenter = sprite.colliderVertices[0] + basePos;
                            Vector3 pHalfSize = sprite.colliderVertices[1];
                            Vector3 pMin = pCenter - pHalfSize;
                            Vector3 pMax = pCenter + pHalfSize;
                            
                            // Corner k has z at max when bit 0 is set, x at max when bit 1 is set
                            // and y at max when bit 2 is set, which the index table below relies
                            // on.
                            _vertices.Add(new Vector3(pMin.x, pMin.y, pMin.z));
                            _vertices.Add(new Vector3(pMin.x, pMin.y, pMax.z));
                            _vertices.Add(new Vector3(pMax.x, pMin.y, pMin.z));
                            _vertices.Add(new Vector3(pMax.x, pMin.y, pMax.z));
                            _vertices.Add(new Vector3(pMin.x, pMax.y, pMin.z));
                            _vertices.Add(new Vector3(pMin.x, pMax.y, pMax.z));
                            _vertices.Add(new Vector3(pMax.x, pMax.y, pMin.z));
                            _vertices.Add(new Vector3(pMax.x, pMax.y, pMax.z));
                            
                            // The eight triangles cover the y-min, y-max, x-max and x-min sides,
                            // two each; no triangle closes the z ends.
                            int[] IndicesCache = new int[] {
                                2,1,0,
                                3,1,2,
                                4,5,6,
                                6,5,7,
                                6,7,3,
                                6,3,2,
                                1,5,4,
                                0,1,4
                            };
                            foreach (int idx in IndicesCache)
                            {
                                _indices.Add(indicesBase + idx);
                            }
                        }
                        else if(sprite.colliderType == tk2dSpriteDefinition.ColliderType.Mesh) {
                            for (int xx = 0; xx < sprite.colliderVertices.Length; ++xx)
                            {
                                Vector3 vv = sprite.colliderVertices[xx];
                                // Bits 0 and 1 of the orientation choose a flip, which is applied
                                // before the rotation chosen by bits 2 and 3.
                                switch (spriteOrientation & 3)
                                {
                                case 0:
                                    break;
                                case 1: // Flip horizontal
                                    vv.x = -vv.x;
                                    break;
                                case 2: // Flip vertical
                                    vv.y = -vv.y;
                                    break;
                                case 3: // Rot 180
                                    vv.x = -vv.x;
                                    vv.y = -vv.y;
                                    break;
                                }
                                
                                float rotZ = 0.0f;
                                // Example: orientation 5 flips horizontally and then rotates 90
                                // degrees about z, so a collider vertex (1,0,0) becomes (-1,0,0)
                                // and then about (0,-1,0) before basePos is added.
                                switch (spriteOrientation & 12)
                                {
                                case 4: rotZ = 90.0f; break;
                                case 8: rotZ = 180.0f; break;
                                case 12: rotZ = 270.0f; break;
                                }
                                
                                Quaternion rot = Quaternion.Euler(0, 0, rotZ);
                                Vector3 rotated = rot * vv;
                                Vector3 vec = rotated + basePos;
                                _vertices.Add(vec);
                            }
                            
                            int[] IndicesCache = sprite.colliderIndicesFwd;
                            foreach (int idx in IndicesCache)
                            {
                                _indices.Add(indicesBase + idx);
                            }
                        }
                    }
                }
                // The results replace the caller's arrays through ref; a chunk with no usable
                // tiles returns both empty.
                vertices = _vertices.ToArray();
                indices = _indices.ToArray();
            }
        }
        
        /// <summary>
        /// Orders vertices by x, then y, then z, treating an axis as equal when it differs by no
        /// more than m_ColliderWeldTolerance: with tolerance 0.01, a=(1.005,2,0) and b=(1,3,0) pass
        /// x and return -1 from y. Zero means the two are welded.
        /// </summary>
        static int CompareWeldVertices(Vector3 a, Vector3 b, tk2dTileMap tileMap)
        {
            float tolerance = tileMap.m_ColliderWeldTolerance;
            float dx = a.x-b.x;
            if (Mathf.Abs(dx) > tolerance) return (int)Mathf.Sign(dx);
            float dy = a.y-b.y;
            if (Mathf.Abs(dy) > tolerance) return (int)Mathf.Sign(dy);
            float dz = a.z-b.z;
            if (Mathf.Abs(dz) > tolerance) return (int)Mathf.Sign(dz);
            return 0;
        }
        
        /// <summary>
        /// Needs at least one vertex, since it reads the first sorted entry; BuildForChunk calls it
        /// only when more than six indices exist.
        /// </summary>
        static Vector3[] WeldVertices(Vector3[] vertices, ref int[] indices, tk2dTileMap tileMap)
        {
            int[] sortedVertexIndices = new int[vertices.Length];
            for (int i = 0; i < vertices.Length; ++i) {
                sortedVertexIndices[i] = i;
            }
            // Sorting vertex positions rather than the vertices keeps each original index
            // available for filling remap.
            Array.Sort(sortedVertexIndices, (int a, int b) => { return CompareWeldVertices(vertices[a], vertices[b], tileMap); });
            
            // Set up vertex remapping and build new verts list
            List<Vector3> newVertices = new List<Vector3>();
            int[] remap = new int[vertices.Length];
            Vector3 lastV = vertices[sortedVertexIndices[0]];
            newVertices.Add(lastV);
            remap[sortedVertexIndices[0]] = newVertices.Count - 1;
            
            for (int i = 1; i < sortedVertexIndices.Length; ++i)
            {
                Vector3 v = vertices[sortedVertexIndices[i]];
                // Each sorted vertex is compared with the first kept vertex of its run, not its
                // direct neighbour; a mismatch starts a new welded vertex. Example: vertices A, B,
                // A2 with A2 within tolerance of A, sorted as A, A2, B, remap to 0, 1 and 0 for
                // original positions 0, 1 and 2.
                if (CompareWeldVertices(v, lastV, tileMap) != 0)
                {
                    lastV = v;
                    newVertices.Add(lastV);
                    remap[sortedVertexIndices[i]] = newVertices.Count - 1;
                }
                remap[sortedVertexIndices[i]] = newVertices.Count - 1;
            }
            
            // Repair indices
            for (int i = 0; i < indices.Length; ++i) {
                // Indices are rewritten in place, so the caller's array now refers to the shorter
                // welded vertex list.
                indices[i] = remap[indices[i]];
            }
            return newVertices.ToArray();
        }
        
        /// <summary>
        /// Compares two faces index by index; only the sign matters to the sort, and zero means all
        /// three indices match.
        /// </summary>
        static int CompareDuplicateFaces(int[] indices, int face0index, int face1index)
        {
            for (int i = 0; i < 3; ++i)
            {
                int d = indices[face0index + i] - indices[face1index + i];
                if (d != 0)
                    return d;
            }
            return 0;
        }
        
        static int[] RemoveDuplicateFaces(int[] indices)
        {
            // duplicate 3 vertex indices into a new sort array
            int[] sortedFaceIndices = new int[indices.Length];
            for (int i = 0; i < indices.Length; i += 3)
            {
                // Each triangle's indices are sorted into a canonical triple, so (0,1,2) and
                // (2,1,0) compare equal whatever their winding; indices itself is untouched, so
                // kept faces keep their winding.
                int[] faceIndices = new int[] { indices[i], indices[i + 1], indices[i + 2] };
                Array.Sort(faceIndices);
                sortedFaceIndices[i    ] = faceIndices[0];
                sortedFaceIndices[i + 1] = faceIndices[1];
                sortedFaceIndices[i + 2] = faceIndices[2];
            }
            
            // generate list of face start indices
            int[] sortedFaces = new int[indices.Length / 3];
            for (int i = 0; i < indices.Length; i += 3) {
                sortedFaces[i / 3] = i;
            }
            
            // Sorting face start offsets by their canonical triple places identical triangles next
            // to each other.
            Array.Sort(sortedFaces, (int a, int b) => { return CompareDuplicateFaces(sortedFaceIndices, a, b); });
            
            List<int> newIndices = new List<int>();
            for (int i = 0; i < sortedFaces.Length; )
            {
                // Both faces of an equal pair are dropped. Where two box tiles meet edge to edge,
                // the x-max side of one and the x-min side of the next weld onto the same four
                // vertices with the same diagonal, so that shared inner wall disappears. With
                // three equal faces the first two are dropped and the third kept.
                if (i != sortedFaces.Length - 1 &&
                    CompareDuplicateFaces(sortedFaceIndices, sortedFaces[i], sortedFaces[i + 1]) == 0)
                {
                    // skip both duplicate faces
                    i += 2;
                    continue;
                }
                
                for (int j = 0; j < 3; ++j)
                    newIndices.Add(indices[sortedFaces[i] + j]);
                ++i;
            }
            return newIndices.ToArray();
        }
    }
}
