/*
 * Recolours every tree instance on the terrain by how directly its ground faces the light, applied
 * when Escape is pressed.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// This class is responsible for changing the terrain tree colors
/// according to the light direction.
/// </summary>
[System.Serializable]
public class terrain_tree_light : MonoBehaviour
{
    public Terrain terrain;
    public TerrainData terrain_data;
    public TreeInstance[] tree_instance;
    public int tree_count;
    public int id;
    public GameObject lightobj;
    public Vector3 light_dir;

    public void Start()
    {
        terrain = GetComponent<Terrain>();
        terrain_data = terrain.terrainData;
        tree_instance = terrain_data.treeInstances;
        tree_count = terrain_data.treeInstanceCount;
        // The light direction is read only once here, so later light movement is not reflected.
        light_dir = lightobj.transform.forward;
    }

    public void count_tree_color()
    {
        for (id = 0; id < tree_instance.Length; id++)
        {
            // Tree positions are normalized terrain coordinates, as GetInterpolatedNormal expects.
            Vector3 normal = terrain_data.GetInterpolatedNormal(tree_instance[id].position.x, tree_instance[id].position.z);

            float brightness = Vector3.Dot(normal, -light_dir);
            brightness = Mathf.Clamp(brightness, 0f, 1f);
            // Maps the clamped facing term 0..1 onto 0.49..1.19; ground facing the light at dot
            // 0.5 gives 0.84.
            brightness = (brightness + 0.7f) * 0.7f;

            // Each channel gets its own random tint between 0.95 and 1.0 times brightness, and
            // alpha holds brightness itself.
            tree_instance[id].color = new Color((Random.value * 0.05f + 0.95f) * brightness, (Random.value * 0.05f + 0.95f) * brightness, (Random.value * 0.05f + 0.95f) * brightness, brightness);
        }

        // The edited array is assigned back, then prototypes are refreshed and the terrain flushed
        // so the new colours appear.
        terrain_data.treeInstances = tree_instance;
        terrain_data.RefreshPrototypes();
        terrain.Flush();
    }

    public void Update()
    {

        if (Input.GetKeyDown("escape"))
        {
            count_tree_color();
        }
    }
}
