using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers the scene builders use to lay out what the engine's scene files would hold:
/// objects, UI elements, placeholder sprites and sounds.
/// </summary>
public static class Kit
{
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = position;
		return go;
	}

	public static RectTransform UI(string name, Transform parent, float width = 100, float height = 30)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		RectTransform rect = go.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(width, height);
		return rect;
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text label = UI(name, parent).gameObject.AddComponent<Text>();
		label.text = text;
		return label;
	}

	public static Image Image(string name, Transform parent, Sprite sprite = null)
	{
		Image image = UI(name, parent).gameObject.AddComponent<Image>();
		image.sprite = sprite;
		return image;
	}

	/// <summary>A button with its Image, a child "Text" label and its click sound.</summary>
	public static Button Button(string name, Transform parent, string label = "", UnityAction onClick = null)
	{
		Image image = Image(name, parent, Sprite("button"));
		Button button = image.gameObject.AddComponent<Button>();
		button.image = image;
		Text(nameof(UnityEngine.UI.Text), image.transform, label);
		if (onClick != null)
		{
			button.onClick.AddListener(onClick);
		}
		button.gameObject.AddComponent<ButtonAudio>();
		return button;
	}

	/// <summary>A blank placeholder sprite with a name, the same object for the same name.</summary>
	public static Sprite Sprite(string name)
	{
		Sprite sprite;
		if (!sprites.TryGetValue(name, out sprite) || sprite == null)
		{
			Texture2D texture = new Texture2D(1, 1);
			sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			sprites[name] = sprite;
		}
		return sprite;
	}

	/// <summary>A silent placeholder clip of the given length.</summary>
	public static AudioClip Clip(string name, float seconds)
	{
		const int frequency = 1000;
		return AudioClip.Create(name, Mathf.CeilToInt(seconds * frequency), 1, frequency, false);
	}
}
