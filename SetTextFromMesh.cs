/*
 * Copies fromTextMesh's text onto this object's TextMesh every frame, with color tags removed.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class SetTextFromMesh : MonoBehaviour 
{
	public TextMesh fromTextMesh;
	
	private TextMesh thisTextMesh;
	
	void Start () 
	{
		thisTextMesh = GetComponent<TextMesh>();
	}
	
	void Update () 
	{
		string text = fromTextMesh.text;
		
		// Only these five opening tags are stripped. A color tag with any other value stays in the
		// copy.
		text = text.Replace("<color=orange>", string.Empty);
		text = text.Replace("<color=green>", string.Empty);
		text = text.Replace("<color=red>", string.Empty);
		text = text.Replace("<color=#ee3d45>", string.Empty);
		text = text.Replace("<color=#3fed96>", string.Empty);
		text = text.Replace("</color>", string.Empty);
		
		thisTextMesh.text = text;
	}
}
