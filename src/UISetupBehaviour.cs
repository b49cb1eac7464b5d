using System;
using UnityEngine;

/// <summary>
/// UIセットアップコンポーネントに必要な抽象クラス
/// </summary>
[RequireComponent(typeof(UISetupObject))]
public abstract class UISetupBehaviour : MonoBehaviour
{
	/// <summary>
	/// オブジェクトとRadioButton型の真偽値
	/// </summary>
    [Serializable]
    public struct PairBool
    {
        public string path;
        public bool value;
    }

	/// <summary>
	/// オブジェクトとボタン型の文字列
	/// </summary>
    [Serializable]
    public struct PairString
    {
        public string path;
        public string value;
    }

	/// <summary>
	/// 生成されたUIのセットアップ
	/// </summary>
	/// <param name="obj"></param>
    public abstract void Setup(GameObject obj);

	/// <summary>
	/// オブジェクトがみつからなかった際のエラー処理
	/// </summary>
	/// <param name="path"></param>
    protected static void Log_ObjectNotFound(string path)
    {
        // Logs a warning only; callers continue without the object.
        Debug.LogWarning("Object Not Found : " + path);
    }

	/// <summary>
	/// コンポーネントが見つからなかった際のエラー処理
	/// </summary>
	/// <param name="type">型名</param>
    protected static void Log_ComponentNotFound(string type)
    {
        Debug.LogWarning("Component Not Found : " + type);
    }
}
