// Stand-in for the legacy Standard Assets image effects: the base of a camera post-process that
// draws through a material made from its shader.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;

    private Material m_material;

    // Without a shader, or with one the device cannot run, the effect turns itself off.
    protected virtual void Start()
    {
        if (shader == null || !shader.isSupported)
            enabled = false;
    }

    // Made from the shader on first use; kept out of the scene and of saving.
    protected Material material
    {
        get
        {
            if (m_material == null)
            {
                m_material = new Material(shader);
                m_material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_material;
        }
    }

    protected virtual void OnDisable()
    {
        if (m_material != null)
            DestroyImmediate(m_material);
    }
}
