/*
 * Base class for clickable menu items that tint a TextMesh or SpriteRenderer on hover and click,
 * play a click sound, and find the GuiWindow that owns them. Start calls the virtual Init hook
 * before caching the renderers, so subclasses can extend setup. The window search looks at up to
 * three ancestors and keeps the nearest one found.
 */
using UnityEngine;

public class InteractiveGuiObject : MonoBehaviour
{
	[HideInInspector]
    public Color normalColor;
    public Color overColor;
    public Color clickColor;

	private TextMesh textMesh;
	protected SpriteRenderer sprite;
    public AudioClip clickSound;
	public GuiWindow parentWindow; // window that owns this object

    public int verticalIndex;
    public int horizontalIndex;

	public GuiWindow blockWindow; // what window this object open

	void Start()
	{
        // Init runs before textMesh and sprite are cached, so an override cannot rely on them yet.
        Init();
       		
		textMesh = GetComponent<TextMesh>();
		sprite = GetComponent<SpriteRenderer>();
		if(textMesh != null) {
			normalColor = textMesh.color;
		}
       				
		// The nearest ancestor up to three levels that has a GuiWindow becomes the parent window.
		// If none is found, the inspector value is kept.
		if(transform.parent != null && transform.parent.GetComponent<GuiWindow>() != null) {
			parentWindow = transform.parent.GetComponent<GuiWindow>();
		}
        else if(transform.parent != null && transform.parent.parent != null && transform.parent.parent.GetComponent<GuiWindow>() != null)
        {
            parentWindow = transform.parent.parent.GetComponent<GuiWindow>();
        }
        else if (transform.parent != null && transform.parent.parent != null && transform.parent.parent.parent != null && transform.parent.parent.parent.GetComponent<GuiWindow>() != null)
        {
            parentWindow = transform.parent.parent.parent.GetComponent<GuiWindow>();
        }
	}

    public virtual void Init() { }
	
	public virtual void OnMouseEnter()
	{
		if(textMesh != null) {
			textMesh.color = overColor;
		}
        if(sprite != null)
        {
            sprite.color = overColor;
        }
	}
     
    public virtual void OnMouseExit()
	{
        if(textMesh != null) {
			textMesh.color = normalColor;
		}
        if(sprite != null) 
        {          
            // Sprites return to white rather than a stored colour, while text returns to
            // normalColor.
            sprite.color = new Color(1,1,1);
        }
	}

    public virtual void OnMouseClick()
    {
        // Clicks are ignored entirely while InteractiveCamera.busy is set.
        if (InteractiveCamera.busy) return;

        if(textMesh != null) {
            textMesh.color = clickColor;
            
        }

        if(sprite != null)
        {
            sprite.color = clickColor;
        }

        if(clickSound != null) {
            SoundHandler.PlaySound(clickSound, gameObject.transform.position);
        }
    }
}
