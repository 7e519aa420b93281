/*
 * Fills the object's TextMesh with the localized text on Awake, and RefreshText can reapply it
 * later.
 */
using UnityEngine;

public class LocalizedStringOnAwake : MonoBehaviour
{
    public SoLocalizationText localizedText;
    
	void Awake ()
    {
        RefreshText();
	}

    public void RefreshText()
    {
        var textMesh = GetComponent<TextMesh>();
        // Objects without a TextMesh are left unchanged.
        if (textMesh != null)
        {
            textMesh.text = localizedText.Text;
        }
    }
}
