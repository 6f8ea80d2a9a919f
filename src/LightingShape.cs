/*
 * Holds a shape's local and world polygons plus mesh data; ResetLocal clears local polygons, mesh
 * and meshDistance, then calls ResetWorld, which clears world pairs, world polygons and mesh
 * vertices, while the cache fields survive both resets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LightingShape
{
    public List<List<Pair2D>> polygons_world_pair;
    public List<List<Pair2D>> polygons_world_pair_cache;

    public List<Polygon2D> polygons_world;
    public List<Polygon2D> polygons_world_cache;

    public List<Polygon2D> polygons_local;

    public MeshVertices mesh_vertices;

    public MeshVertices mesh_vertices_cache;

    public MeshObject mesh;

    public bool edgeCollider2D = false;

    public void ResetLocal() {
        polygons_local = null;
        meshDistance = -1;
        mesh = null;
        ResetWorld();
    }

    public void ResetWorld() {
        polygons_world_pair = null;
        polygons_world = null;
        mesh_vertices = null;
    }

    /// <summary>
    /// Starts at -1, the same value ResetLocal restores.
    /// </summary>
    public float meshDistance = -1;
}
