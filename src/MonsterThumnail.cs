/*
 * Loads monster thumbnails from Resources through one static instance. The path is
 * MonsterThumnail/mt followed by the number, so 12 loads MonsterThumnail/mt12. Both getters return
 * null when nothing loads.
 */
using UnityEngine;

public class MonsterThumnail
{

	public static MonsterThumnail instance = new MonsterThumnail();

    MonsterThumnail()
    {
    }

	public static Texture GetTexture(int monsterID)
	{
		if( instance != null )
		{
			return instance._getTexture(monsterID);
		}
		return null;
	}

	public static Sprite GetSprite(int monsterID)
	{
		if( instance != null )
		{
			return instance._getSprite(monsterID);
		}
		return null;
	}
	
	Texture _getTexture(int monsterID)
	{
		string path = "MonsterThumnail/mt" + monsterID.ToString();
		return Resources.Load(path) as Texture;
	}

	Texture2D _getTexture2D(int monsterID)
	{
		string path = "MonsterThumnail/mt" + monsterID.ToString();		
		return Resources.Load(path) as Texture2D;
	}

	Sprite _getSprite(int monsterID)
	{
		Texture2D texture = _getTexture2D(monsterID);		
		if ( texture != null )
		{
			// Builds a new sprite on every call; it covers the whole texture and has its pivot at
			// the bottom-left corner.
			return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		}

		return null;	
	}


}
