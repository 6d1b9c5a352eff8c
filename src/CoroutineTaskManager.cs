/*
 * Runs coroutines on one shared MonoBehaviour. The first instance to Awake becomes Singleton,
 * AddTask starts routines on it and ClearTasks stops them all.
 */
using System.Collections;
using UnityEngine;


public sealed class CoroutineTaskManager : MonoBehaviour
{
    private static CoroutineTaskManager Singleton = null;


	/// <summary>
	/// 指定したコルーチンタスクを登録する.
    /// 登録されたタスクは IEnumerator が解消されるまで行われる.
    /// Managerオブジェクトでコルーチンを実行しても、
    /// Managerオブジェクトが削除された段階でコルーチンも削除される.
	/// </summary>
	/// <param name="routine">Routine.</param>
    public static Coroutine AddTask(IEnumerator routine)
	{
        try
        {
            // Before any instance has awoken, Singleton is null and this throws. The exception is
            // logged and null is returned.
            return CoroutineTaskManager.Singleton.StartCoroutine(routine);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.StackTrace);
            Debug.LogException(e);
        }
        return null;
	}


    /// <summary>
    /// 追加された全タスクの破棄
    /// </summary>
    public static void ClearTasks()
    {
        if (CoroutineTaskManager.Singleton)
        {
            CoroutineTaskManager.Singleton.StopAllCoroutines();
        }
    }


    private void Awake()
    {
        //  GameObject.DontDestroyOnLoadしなくとも、シーン遷移で消えない場合がある.
        //	ネットワーク実装環境上の事情で本当に DontDestroyOnLoad() しない場合もあるため、
        //	コルーチンを呼び出すときは、本クラスを使う.
        //		-- 2013/11/03.
        if (null == CoroutineTaskManager.Singleton)
        {
            // Later instances leave the first one in place.
            CoroutineTaskManager.Singleton = this;
        }
    }
}
