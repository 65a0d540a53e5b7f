using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug overlay. Scripts post values every frame by line number or by SCENE slot; only the last
/// text of each is kept, and nothing is logged. SetText is static and works with no instance in
/// the scene. An instance, if present, shows the kept texts in the TextMesh on its object, one
/// per line: the SCENE slots first, then lines 0, 1, 2...
/// </summary>
public class TbTestText : MonoBehaviour
{
	public enum SCENE
	{
		MAIN,
		CAMERA
	}

	private static string[] ms_strSceneText = new string[System.Enum.GetValues(typeof(SCENE)).Length];
	private static List<string> ms_strLineList = new List<string>();
	private static bool ms_bChanged = false;

	private TextMesh m_textMesh;

	public static void SetText(string strText, int iLine)
	{
		// A negative line has nowhere to go and is dropped.
		if (iLine < 0)
			return;

		while (ms_strLineList.Count <= iLine)
		{
			ms_strLineList.Add(string.Empty);
		}

		if (ms_strLineList[iLine] != strText)
		{
			ms_strLineList[iLine] = strText;
			ms_bChanged = true;
		}
	}

	public static void SetText(string strText, SCENE scene)
	{
		if (ms_strSceneText[(int)scene] != strText)
		{
			ms_strSceneText[(int)scene] = strText;
			ms_bChanged = true;
		}
	}

	void Start()
	{
		m_textMesh = GetComponent<TextMesh>();
		ms_bChanged = true;
	}

	void LateUpdate()
	{
		// The text is rebuilt only when something changed since the last frame.
		if (!ms_bChanged || m_textMesh == null)
			return;
		ms_bChanged = false;

		System.Text.StringBuilder text = new System.Text.StringBuilder();
		foreach (string strScene in ms_strSceneText)
		{
			if (!string.IsNullOrEmpty(strScene))
				text.Append(strScene).Append('\n');
		}
		foreach (string strLine in ms_strLineList)
		{
			text.Append(strLine).Append('\n');
		}
		m_textMesh.text = text.ToString();
	}
}
