/*
 * Scrolls the shared material's main texture offset by offset times speed per second, which moves
 * every renderer sharing that material. The offset is reset to zero when the component is
 * disabled.
 */
using UnityEngine;

public class OffsetSharedMaterial : MonoBehaviour
{
	public Vector2 offset;
	public float speed;

    private Material mMat;

    void Start()
    {
        mMat = gameObject.GetComponent<Renderer>().sharedMaterial;
    }

    void OnDisable()
    {
        mMat.mainTextureOffset = Vector2.zero;
    }

    void LateUpdate() 
	{
		Vector2 tmpOffset = mMat.mainTextureOffset;
		tmpOffset += offset * speed * Time.deltaTime;

        mMat.mainTextureOffset = tmpOffset;
	}
}
