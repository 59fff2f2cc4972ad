/*
 * Animation helpers for a character built from skinned meshes: a punch-forward attack and alpha
 * fades across every child mesh material. Each coroutine waits out its tween, so callers can yield
 * on it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CharController : MonoBehaviour 
{
	SkinnedMeshRenderer[] m_MeshRenderers;

	void Awake()
	{
		// Cached once in Awake, so renderers added later are not touched by the fade helpers.
		m_MeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
	}

	public IEnumerator AttackCoroutine()
	{
        transform.DOPunchPosition(transform.right * 0.1f, 0.25f, 1, 1f);
        yield return new WaitForSeconds(0.25f);
    }

	public void SetColorAlpha(float value)
	{
		int rendererCount = m_MeshRenderers.Length;
		for (int i = 0; i < rendererCount; i++)
		{
			// Renderer.material gives each renderer its own material instance, so these alpha
			// changes do not alter shared material assets.
			Color color = m_MeshRenderers[i].material.color;
			color.a = value;
			m_MeshRenderers[i].material.color = color;
		}
	}

    public IEnumerator FadeInCoroutine()
    {
		// Forces alpha to 0 first so the 0.1 s fade always runs from invisible to opaque.
		SetColorAlpha(0);

		int rendererCount = m_MeshRenderers.Length;
		for (int i = 0; i < rendererCount; i++)
		{
			m_MeshRenderers[i].material.DOFade(1.0f, 0.1f);
		}

		yield return new WaitForSeconds(0.1f);
	}

	public IEnumerator FadeOutCoroutine()
	{
		int rendererCount = m_MeshRenderers.Length;
		for (int i = 0; i < rendererCount; i++)
		{
            m_MeshRenderers[i].material.DOFade(0.0f, 0.25f);
        }

		yield return new WaitForSeconds(0.25f);
	}
}
