using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites by name, loaded from Resources on first use and kept until unloaded. A frame the resources
/// do not hold is given a blank sprite of that name, since the game ships no art.
/// </summary>
public class SpriteCache<T> where T : SpriteCache<T>, new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T();
			}
			return _instance;
		}
	}

	private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
	private Dictionary<string, SpriteInfo> _spriteInfos = new Dictionary<string, SpriteInfo>();
	private Texture2D _blankTexture;

	public Sprite spriteByName(string name, string path)
	{
		return spriteFrameByName(name, path);
	}

	public Sprite spriteFrameByName(string frameName, string atlasPath)
	{
		Sprite sprite;
		if (!_sprites.TryGetValue(frameName, out sprite) || sprite == null)
		{
			sprite = Resources.Load<Sprite>(atlasPath + "/" + frameName);
			if (sprite == null)
			{
				sprite = createBlankSprite();
			}
			sprite.name = frameName;
			_sprites[frameName] = sprite;
		}
		return sprite;
	}

	/// <summary>
	/// The atlas's animations come from the text asset "textures/&lt;atlas&gt;_anims", one animation per
	/// line as "name:frame1,frame2,...". An atlas without that asset has no animations.
	/// </summary>
	public SpriteInfo spriteInfo(string atlasName)
	{
		SpriteInfo info;
		if (!_spriteInfos.TryGetValue(atlasName, out info))
		{
			info = new SpriteInfo("textures/" + atlasName);
			TextAsset anims = Resources.Load<TextAsset>("textures/" + atlasName + "_anims");
			if (anims != null)
			{
				foreach (string line in anims.text.Split('\n'))
				{
					int colon = line.IndexOf(':');
					if (colon <= 0)
					{
						continue;
					}
					string name = line.Substring(0, colon).Trim();
					string[] frames = line.Substring(colon + 1).Trim().Split(',');
					info.animationsDic[name] = new SpriteInfo.AnimationInfo(name, frames);
				}
			}
			_spriteInfos.Add(atlasName, info);
		}
		return info;
	}

	public void unloadSprite(string name)
	{
		_sprites.Remove(name);
	}

	private Sprite createBlankSprite()
	{
		if (_blankTexture == null)
		{
			_blankTexture = new Texture2D(1, 1);
		}
		return Sprite.Create(_blankTexture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
	}
}
