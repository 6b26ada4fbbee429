/*
 * Scrolls a material's texture offset by direction per second. When no material is set, it uses
 * the first child renderer's shared material, so every renderer sharing that material scrolls too.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
    private Renderer[] renderers;

    [SerializeField]
    private Material material;

    [SerializeField]
    private string textureProperty = "_MainTex";

    [SerializeField]
    private Vector2 direction = new Vector2(0.0f, 0.125f);

    private void OnEnable()
    {
        if (this.material == null)
        {
            this.material = base.GetComponentInChildren<Renderer>().sharedMaterial;
        }
    }
    private void OnDisable()
    {
    }
    private void LateUpdate()
    {
        Vector2 textureOffset = this.material.GetTextureOffset(this.textureProperty);
        Vector2 newOffset = textureOffset + this.direction * Time.deltaTime;
        // Wrapping keeps the offset within one tile. At 0.125 per second, a full cycle takes 8
        // seconds.
        newOffset.x %= 1f;
        newOffset.y %= 1f;
        this.material.SetTextureOffset(this.textureProperty, newOffset);
        return;
    }
}
