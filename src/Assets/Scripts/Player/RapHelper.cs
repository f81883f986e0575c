/*
 * Makes one layer-8 object at a time see-through while it overlaps this trigger: entering swaps
 * its material to the OcclusionTransparent shader tinted with _color, and exiting, or another
 * layer-8 object entering, puts it back on Legacy Shaders/Diffuse.
 */
using UnityEngine;

public class RapHelper : MonoBehaviour
{
    GameObject alpgo;
    Shader lasetShader;
    public Color _color;
    public Vector3 offset;
    void Start()
    {

    }

    void Update()
    {

    }
    void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.layer != 8)
        {
            return;
        }
        // Only one object is tracked, so a new one restores the previous object before taking its
        // place.
        if (alpgo != null && alpgo != other.gameObject)
        {
            alpgo.GetComponent<Renderer>().material.shader = Shader.Find("Legacy Shaders/Diffuse");
            lasetShader = null;
            alpgo = null;
        }

        if (alpgo == null)
        {
            alpgo = other.gameObject;
            alpgo.GetComponent<Renderer>().material.shader = Shader.Find("ApcShader/OcclusionTransparent");
            alpgo.GetComponent<Renderer>().material.SetColor("_Color", _color);

        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != 8)
        {
            return;
        }
        if (alpgo != null && alpgo == other.gameObject)
        {
            alpgo.GetComponent<Renderer>().material.shader = Shader.Find("Legacy Shaders/Diffuse");

            lasetShader = null;
            alpgo = null;
        }

    }
}
