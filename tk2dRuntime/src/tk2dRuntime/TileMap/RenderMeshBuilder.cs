/*
 * Builds tile map chunk meshes, and only in the editor; both methods return at once elsewhere.
 * Build walks every layer's chunks, skips the ones that are not dirty unless forced, clears each
 * mesh and calls BuildForChunk. BuildForChunk emits vertices, colours and UVs for each tile from
 * the tile's sprite definition, applying the tile's flip and rotation bits. It then groups
 * triangle indices by sprite collection material into submeshes. Only materials that received
 * triangles become submeshes and renderer materials, in matching order, and each such material
 * gets the layer's render queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap {

    public static class RenderMeshBuilder
    {
        /// <summary>
        /// UV index permutations for a quad, where entry j is the UV index used for definition
        /// vertex j. FlipH swaps 0 with 1 and 2 with 3, FlipV swaps 0 with 2 and 1 with 3, and
        /// FlipHV reverses all four.
        /// </summary>
        static int[] s_uvRemappingOrig = new int[] {0, 1, 2, 3};
        static int[] s_uvRemappingFlipH = new int[] {1, 0, 3, 2};
        static int[] s_uvRemappingFlipV = new int[] {2, 3, 0, 1};
        static int[] s_uvRemappingFlipHV = new int[] {3, 2, 1, 0};

        public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, ColorChunk colorChunk, bool useColor, bool skipPrefabs, int baseX, int baseY, int _RenderQueue)
        {
            if(!CDralaviaAppInfo.IsInEditor() )
                return;
            int[] uvRemapping = s_uvRemappingOrig;

            List<Vector3> v = new List<Vector3>();
            List<Color> c = new List<Color>();
            List<Vector2> uv = new List<Vector2>();

            int[] spriteIds = chunk.spriteIds;
            int[] spriteOrientations = chunk.spriteOrientations;
            Vector3 tileSize = tileMap.data.tileSize;

            int numSprites = tileMap.spriteCollection.spriteDefinitions.Length;

            UnityEngine.Object[] tilePrefabs = tileMap.data.tilePrefabs;
            
            // Tiles without per-vertex colour use the colour channel's clear colour, or white when
            // colour is off or there is no channel. useColor is turned off only after this choice,
            // so a missing colour chunk still gives the channel's clear colour.
            Color32 clearColor = (useColor && tileMap.ColorChannel != null)?tileMap.ColorChannel.clearColor:Color.white;
            if (colorChunk == null || colorChunk.colors.Length == 0) useColor = false;

            int baseX_loop, baseY_loop, baseX_end, baseY_end, baseX_step, baseY_step;
            // Loop start, end and step come from the map's sort method, so tiles and their
            // vertices are emitted in the order that method sets.
            BuilderUtil.GetLoopOrder(tileMap.data.sortMethod, tileMap.partitionSizeX, tileMap.partitionSizeY,
                                     out baseX_loop, out baseY_loop, out baseX_step, out baseY_step, out baseX_end, out baseY_end);

            var cornerOffset = 0.0f;
            var cornerOffsetY = 0.0f;
            tileMap.data.GetTileOffset(out cornerOffset, out cornerOffsetY);
            
            List<int>[] subMeshIndicesArr = new List<int>[tileMap.spriteCollection.materials.Length];
            for (int subMeshIndex = 0; subMeshIndex < subMeshIndicesArr.Length; ++subMeshIndex)
                subMeshIndicesArr[subMeshIndex] = new List<int>();
            
            // The colour chunk stores one colour per tile corner, so each row holds partitionSizeX
            // + 1 entries. For example, with partitionSizeX 32 there are 33 per row, and tile
            // (2,1) reads its corners at 35, 36, 68 and 69.
            int offsetxend = tileMap.partitionSizeX+1;
            for (int y = baseY_loop; y != baseY_end; y += baseY_step) {
                // Rows that are odd when counted from the map origin shift by cornerOffset *
                // tileSize.x. For example, with baseY 0, rows 1, 3 and 5 shift.
                float offset = ((baseY + y) & 1) * cornerOffset;
                for (int x = baseX_loop; x != baseX_end; x += baseX_step) {
                    int tileId = y*tileMap.partitionSizeX + x;
                    int tile = spriteIds[tileId];

                    // change uv order depending on orientation, this has to match what shaders expect
                    int orientation = spriteOrientations[tileId];
                    // The low two bits of orientation select the flip and bits 2 and 3 select the
                    // rotation. For example, 6 gives FlipV (6 & 3 = 2) and 90 degrees (6 & 12 =
                    // 4).
                    switch (orientation & 3) {
                        case 0: uvRemapping = s_uvRemappingOrig; break;
                        case 1: uvRemapping = s_uvRemappingFlipH; break;
                        case 2: uvRemapping = s_uvRemappingFlipV; break;
                        case 3: uvRemapping = s_uvRemappingFlipHV; break;
                    }

                    // Calculate rotation for this orientation
                    float rotation = 0.0f;
                    switch (orientation & 12) {
                        case 4: rotation = 90.0f; break;
                        case 8: rotation = 180.0f; break;
                        case 12: rotation = 270.0f; break;
                    }

                    Vector3 basePos = new Vector3((x + offset) * tileSize.x,
                                                  y * tileSize.y,
                                                  0);

                    basePos *= tileMap.m_SpacingFactor;
                    // Negative or out-of-range ids produce no geometry, and when skipPrefabs is
                    // set, tiles with a prefab produce none either.
                    if (tile >= 0 && tile < numSprites && !(skipPrefabs && tilePrefabs[tile] != null)) {
                        // tilePrefabs is indexed by the raw tile id, while the definition is
                        // looked up through SpriteDefinitionRemapping.
                        tk2dSpriteDefinition def = tileMap.spriteCollection.spriteDefinitions[tileMap.SpriteDefinitionRemapping[tile]];
                        int baseVertex = v.Count;
                        
                        for (int j = 0; j < def.positions.Length; ++j) {
                            
                            if (useColor) {
                                Color colorTL = colorChunk.colors[y * offsetxend + x];
                                Color colorTR = colorChunk.colors[y * offsetxend + x + 1];
                                Color colorBL = colorChunk.colors[(y + 1) * offsetxend + x];
                                Color colorBR = colorChunk.colors[(y + 1) * offsetxend + (x + 1)];
                                
                                // The vertex position relative to untrimmedBoundsData[0], shifted
                                // by half a tile and divided by the tile size, gives a 0..1
                                // fraction used to blend the four corner colours. A vertex at
                                // fraction 0.5, 0.5 gets their average.
                                Vector3 pos = def.positions[j] - def.untrimmedBoundsData[0];
                                Vector3 percent = pos + tileMap.data.tileSize * 0.5f;
                                
                                float bilinearX = Mathf.Clamp01(percent.x / tileMap.data.tileSize.x);
                                float bilinearY = Mathf.Clamp01(percent.y / tileMap.data.tileSize.y);
                                
                                Color bilinear = Color.Lerp(Color.Lerp(colorTL, colorTR, bilinearX), 
                                                            Color.Lerp(colorBL, colorBR, bilinearX), bilinearY);
                                
                                c.Add(bilinear);
                            } else {
                                c.Add(clearColor);
                            }

                            Vector3 pos2 =  def.positions[j];
                            // Rotation is applied about the sprite's own origin, before the tile
                            // position is added; flips act only through the UV remapping.
                            Quaternion rot = Quaternion.Euler(0.0f, 0.0f, rotation);
                            pos2 = rot *pos2;
                            
                            v.Add (basePos +pos2);
                            uv.Add(def.uvs[uvRemapping[j]]);
                        }

                        // Indices are offset by baseVertex so they point at this tile's vertices
                        // in the shared arrays, and they go into the list of the definition's
                        // material.
                        List<int> subMeshIndices = subMeshIndicesArr[def.materialId];
                        for (int j = 0; j < def.indices.Length; ++j)
                            subMeshIndices.Add(baseVertex + def.indices[j]);
                    }
                }
            }

            if (chunk.mesh == null) chunk.mesh = tileMap.GetOrCreateMesh();
            chunk.mesh.vertices = v.ToArray();
            chunk.mesh.uv = uv.ToArray();
            chunk.mesh.colors = c.ToArray();

            var materials = new List<Material>();

            int targetSubMeshId = 0;
            int subMeshCount = 0;
            // Materials are collected in sprite collection order, skipping empty index lists. The
            // SetTriangles loop below skips the same ones, so submesh i matches materials[i]. For
            // example, if only materials 0 and 2 are used, they become submeshes 0 and 1.
            foreach (var subMeshIndices in subMeshIndicesArr) {
                if (subMeshIndices.Count > 0) {
                    materials.Add(tileMap.spriteCollection.materials[targetSubMeshId]);
                    // This sets renderQueue on the sprite collection's own Material object, which
                    // the list holds by reference.
                    materials[subMeshCount].renderQueue = _RenderQueue;
                    subMeshCount++;
                }
                ++targetSubMeshId;
            }
                
            // With no triangles at all, the submesh count and the renderer materials are left
            // unchanged.
            if (subMeshCount > 0) {
                chunk.mesh.subMeshCount = subMeshCount;
                chunk.gameObject.renderer.materials = materials.ToArray();

                int chunkSubMeshId = 0;
                foreach (var subMeshIndices in subMeshIndicesArr) {
                    if (subMeshIndices.Count > 0) {
                        chunk.mesh.SetTriangles(subMeshIndices.ToArray(), chunkSubMeshId);
                        chunkSubMeshId++;
                    }
                }
            }
            chunk.mesh.RecalculateBounds();

            // Normals are recalculated only when render data is serialized.
            if (tileMap.serializeRenderData)
                chunk.mesh.RecalculateNormals();

            MeshFilter filter = chunk.gameObject.GetComponent<MeshFilter>();
            filter.sharedMesh = chunk.mesh;
        }

        public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild) {
            if (!CDralaviaAppInfo.IsInEditor()) return;
            // Outside edit mode, prefab tiles get no geometry; forceBuild also rebuilds chunks
            // that are not dirty.
            bool skipPrefabs = !editMode;
            bool cullChunks = !forceBuild;

            // build mesh
            int numLayers = tileMap.data.NumLayers;
            for (int layerIdx = 0; layerIdx < numLayers; ++layerIdx)
            {
                Layer layer = tileMap.Layers[layerIdx];
                if (layer.IsEmpty) continue;

                LayerInfo layerInfo = tileMap.data.Layers[layerIdx];
                // Colour is used only when the map's colour channel has data and the layer enables
                // colour.
                bool useColor = !tileMap.ColorChannel.IsEmpty && tileMap.data.Layers[layerIdx].useColor;

                for (int cy = 0; cy < layer.numRows; ++cy)
                {
                    int baseY = cy * layer.divY;

                    for (int cx = 0; cx < layer.numColumns; ++cx)
                    {
                        int baseX = cx * layer.divX;
                        SpriteChunk chunk = layer.GetChunk(cx, cy);
                        ColorChunk colorChunk = tileMap.ColorChannel.GetChunk(cx, cy);

                        bool colorChunkDirty = colorChunk != null && colorChunk.Dirty;
                        if (cullChunks && (!colorChunkDirty && !chunk.Dirty)) continue; // don't build it if it's not dirty..

                        // Clear mesh
                        if (chunk.mesh != null) chunk.mesh.Clear();
                        // The mesh is cleared before this check, so a chunk emptied since its last
                        // build loses its old geometry.
                        if (chunk.IsEmpty) continue;

                        // Outside edit mode, layers marked skipMeshGeneration keep only the
                        // cleared mesh.
                        if (editMode || (!editMode && !layerInfo.skipMeshGeneration))
                            BuildForChunk(tileMap, chunk, colorChunk, useColor, skipPrefabs, baseX, baseY, layerInfo.m_RenderQueue);

                        // TouchMesh is called for every existing chunk mesh that reaches this
                        // point, whether or not it was rebuilt.
                        if (chunk.mesh != null)
                            tileMap.TouchMesh(chunk.mesh);

                    }
                }
            }
        }
    }
}
