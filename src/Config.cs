/*
 * Singleton that survives scene loads, requests Firebase Remote Config values at Start and polls
 * every frame until the fetched values are activated, exposing completion through IsFetchEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;

public class Config : MonoBehaviour
{
    // インスタンス
    public static Config instance = null;

    // フェッチ状態
    private bool isFetchEnd = false;

    // フェッチ終了判定
    public static bool IsFetchEnd()
    {
        // With no live instance nothing is pending, so callers waiting on IsFetchEnd are released
        // immediately.
        if (instance != null) return instance.isFetchEnd;

        return true;
    }

    void Awake()
    {
        // インスタンスを更新

        if (instance == null)
        {
            instance = this.gameObject.GetComponent< Config >();
            // Kept across scene loads so the fetch state outlives the scene that started it.
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // デフォルト用の登録リスト

        Dictionary<string, object> defaults = new Dictionary<string, object>();
        // Registers an empty defaults table, so no keys have fallback values before activation.
        FirebaseRemoteConfig.SetDefaults(defaults);

        // フェッチ終了判定を初期化

        isFetchEnd = false;

        // フェッチ要求（終わるとActivateFetchedが有効になる）
        FirebaseRemoteConfig.FetchAsync();
    }

    // Update is called once per frame
    void Update()
    {
        // フェッチ処理呼び出し
        fetch();
    }

    // リモートコンフィグへのアクセス処理
    void fetch()
    {
        // フェッチ処理終了済みの場合は中断

        if (isFetchEnd == true) return;

        // フェッチがアクティブになったかどうかの判定を行う（ネットと繋がってるかどうか）

        if (FirebaseRemoteConfig.ActivateFetched() == true)
        {
            // フェッチ処理を終了させる

            isFetchEnd = true;
        }    
    }
}
