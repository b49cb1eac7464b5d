/*
 * Loads a monster's cut-in image from Resources at "CutIn/mct" plus the ID; ID 12 gives
 * "CutIn/mct12". The image is returned as a Texture or as a newly created Sprite through one
 * static instance.
 */
using UnityEngine;

public class MonsterCutIn
{
	static public MonsterCutIn instance = new MonsterCutIn();
	MonsterCutIn(){}

    public static Texture GetTexture(int monsterID)
    {
        if(instance != null){
            return instance._getTexture(monsterID);
        }
        return null;
    }
    public static Sprite GetSprite(int monsterID)
    {
        if(instance != null){
            return instance._getSprite(monsterID);
        }
        return null;
    }

    private Texture _getTexture(int monsterID)
    {
        string path = "CutIn/mct" + monsterID.ToString();

        return Resources.Load(path) as Texture;
    }

    private Texture2D _getTexture2D(int monsterID)
    {
        string path = "CutIn/mct" + monsterID.ToString();

        return Resources.Load(path) as Texture2D;
    }

    private Sprite _getSprite(int monsterID)
    {
        Texture2D texture = _getTexture2D(monsterID);
        if(texture != null){
            // The Sprite covers the whole texture with its pivot at the bottom-left corner. A
            // missing texture gives null.
            return Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), new Vector2(0f, 0f));
        }
        return null;
    }
}
