/*
 * Recomputes the UIRoot's manual height once at start, scaling the 768 base height by the ratio of
 * the 1024x768 aspect to the real screen aspect.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class AdjustUI : MonoBehaviour
{
	private float m_intialHeight = 0f;
	
	private void Start()
	{
		UIRoot uiRoot = GetComponent<UIRoot>();
		m_intialHeight = uiRoot.manualHeight;
		AdjustScreen();
	}
	
	private void AdjustScreen()
	{
	   	float baseWidth = 1024f;
		float baseHeight = 768f;
		
		float aspectAgjust = baseWidth/baseHeight;
		float realAspectRatio = (float)Screen.width/(float)Screen.height;
		
		// On a 1920x1080 screen: 768 * 1.333 / 1.778 ≈ 576, so the height shrinks as the screen
		// gets wider.
		GetComponent<UIRoot>().manualHeight = Mathf.RoundToInt(baseHeight * aspectAgjust / realAspectRatio);  
	}
}
