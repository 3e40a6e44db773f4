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
        light_dir = lightobj.transform.forward;
    }

    public void count_tree_color()
    {
        for (id = 0; id < tree_instance.Length; id++)
        {
            Vector3 _normal = terrain_data.GetInterpolatedNormal(tree_instance[id].position.x, tree_instance[id].position.z);

            float _temp;
            // Lighting is the terrain normal against the reversed light direction, clamped to
            // 0..1.
            _temp = Vector3.Dot(_normal, -light_dir);
            _temp = Mathf.Clamp(_temp, 0f, 1f);
            // Maps 0..1 brightness to 0.49..1.19, so trees in shade never go fully dark.
            _temp = (_temp + 0.7f) * 0.7f;

            // Each channel varies by up to 5% so trees do not look uniform.
            tree_instance[id].color = new Color((Random.value * 0.05f + 0.95f) * _temp, (Random.value * 0.05f + 0.95f) * _temp, (Random.value * 0.05f + 0.95f) * _temp, _temp);
        }

        terrain_data.treeInstances = tree_instance;
        // Writing the array back and flushing is needed for the terrain to show the new colors.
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
