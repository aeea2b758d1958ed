/*
 * Makes the object's renderer blink on demand. Flicker starts a coroutine that toggles the
 * material between two looks a set number of times, with each half lasting m_flickerSpeed seconds,
 * and then restores the normal look. If the shader exposes _FlickerAmount, that value is switched
 * between 0 and 1. Otherwise, if the shader has _Color, the color alternates between the color
 * captured in Start and m_flickerColor.
 */
using System.Collections;
using UnityEngine;

public class CDralaviaFlicker : MonoBehaviour
{
    private Color m_initialColor;
    public Color m_flickerColor = new Color32(255, 255, 255, 150);
    public float m_flickerSpeed = 0.08f;

    private void Start()
    {
        this.m_initialColor = GetComponent<Renderer>().material.color;
    }

    public void Flicker(int _count = 1)
    {
        if (GetComponent<Renderer>() != null)
            GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
        StartCoroutine(Flicker(m_initialColor, m_flickerColor, m_flickerSpeed, _count));
    }

    IEnumerator Flicker(Color initialColor, Color flickerColor, float flickerSpeed, int _count = 1)
    {
        if (GetComponent<Renderer>() != null)
        {
            if (GetComponent<Renderer>().material.HasProperty("_FlickerAmount"))
            {
                // Each pass takes two steps of flickerSpeed, so a _count of 3 at 0.08 s lasts 0.48
                // s. A _count of zero or less skips the loop and only resets the value.
                for (int i = 0; i < _count; i++)
                {
                    GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
                    yield return new WaitForSeconds(flickerSpeed);
                    GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 1);
                    yield return new WaitForSeconds(flickerSpeed);
                }
                GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
            }
            else if (GetComponent<Renderer>().material.HasProperty("_Color"))
            {
                for (int i = 0; i < _count; i++)
                {
                    GetComponent<Renderer>().material.color = initialColor;
                    yield return new WaitForSeconds(flickerSpeed);
                    GetComponent<Renderer>().material.color = flickerColor;
                    yield return new WaitForSeconds(flickerSpeed);
                }
                GetComponent<Renderer>().material.color = initialColor;
            }
            GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
        }
    }

}
