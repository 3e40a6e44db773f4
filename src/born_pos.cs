/*
 * Marks a spawn point with an editor-only icon gizmo; Start and Update do nothing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class born_pos : MonoBehaviour
{
    public void Start()
    {
    }

    public void Update()
    {
    }

    public void OnDrawGizmos()
    {
        //编辑器状态下中提示坦克生成点
        Gizmos.DrawIcon(transform.position, "Light Gizmo.tiff", true);
    }
}
