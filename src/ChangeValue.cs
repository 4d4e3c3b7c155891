/*
 * Keeps a Slider and/or an InputField on the same GameObject showing one value. Start loads the
 * value from the float pref named by pref. The SetValue overloads push a string or a float into
 * whichever controls exist; they do not write PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeValue : MonoBehaviour
{
	public string pref;
	Slider m_slider;
	InputField m_input;

	// Use this for initialization
	void Start()
	{
		m_slider = GetComponent<Slider>();
		m_input = GetComponent<InputField>();
		float val = PlayerPrefs.GetFloat(pref);
		if (m_slider != null)
			m_slider.value = val != 0 ? val : m_slider.value;
		if (m_input != null)
			m_input.text = val != 0 ? val.ToString() : m_input.text;

	}
	public void SetValue(string val)
	{
		float parsed;
		// Text that does not parse leaves the slider as it is, but the input field still receives
		// the raw text.
		if (m_slider != null && float.TryParse(val, out parsed))
			m_slider.value = parsed;
		if (m_input != null)
			m_input.text = val;
	}
	public void SetValue(float val)
	{
		if (m_input != null)
			m_input.text = val.ToString();
		if (m_slider != null)
			m_slider.value = val;

	}


}
