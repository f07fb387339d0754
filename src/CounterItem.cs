using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stock counter on a trap bar button.
/// </summary>
public class CounterItem : MonoBehaviour {

	public Text m_Label;

	public void setCounter(int count) {
		m_Label.text = count.ToString();
	}
}
