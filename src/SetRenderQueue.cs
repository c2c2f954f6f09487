/*
 * Copies per-slot queue values onto this renderer's materials in Awake, then sets their main
 * texture from texHolder.currentTexture in Awake and again every frame. The texture goes to all
 * materials, or to the first only when isFirstTex is set. Update reads the array cached in Awake,
 * so Awake must run first.
 */
using UnityEngine;

/// <summary>
/// Sets renderQueue on the renderer's materials on Awake.
/// Only recommend using at run-time, as new materials will be created.
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    public RalsaroTargetScene texHolder;
    public bool isFirstTex;
    private Material[] materials;
    [SerializeField] protected int[] m_queues = new int[] {3000};

    protected void Awake()
    {
        materials = GetComponent<Renderer>().materials;
        // The loop stops at the shorter array, so extra materials keep their queue and extra
        // m_queues entries are ignored; by default slot 0 gets 3000.
        for (int i = 0; i < materials.Length && i < m_queues.Length; ++i)
        {
            materials[i].renderQueue = m_queues[i];
        }

        if (texHolder)
        {
            if (!isFirstTex)
            {
                for (int i = 0; i < materials.Length; ++i) materials[i].mainTexture = texHolder.currentTexture;
            }
            else
            {
                // This branch needs the renderer to have at least one material.
                materials[0].mainTexture = texHolder.currentTexture;
            }
        }
    }

    private void Update()
    {
        if (texHolder)
        {
            if (!isFirstTex)
            {
                for (int i = 0; i < materials.Length; ++i) materials[i].mainTexture = texHolder.currentTexture;
            }
            else
            {
                materials[0].mainTexture = texHolder.currentTexture;
            }
        }
    }
}
