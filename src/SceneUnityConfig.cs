using UnityEngine;


/// <summary>
/// Unity シーンのコンフィグ共通
/// </summary>
public abstract class SceneUnityConfig : MonoBehaviour
{
	/// <summary>管理しているか</summary>
	public bool IsManaged { get; private set; }

	/// <summary>バックボタンの有効・無効</summary>
	public bool BackBtnEnabled = true;

	/// <summary>開始時の状態</summary>
	private bool IsStartActive;


	/// <summary>
	/// シーンの開始完了
	/// </summary>
	public void StartCompleted()
	{
		// The scene object is shown again only if it was active when Start hid it.
		if (IsStartActive) gameObject.SetActive(true);
		OnStart();
	}

	
	/// <summary>
	/// Unity の awake を経由する
	/// </summary>
	private void Awake()
	{
		// Only instantiated copies, whose names end in (Clone), are treated as managed by the
		// scene manager.
		IsManaged = -1 != gameObject.name.LastIndexOf("(Clone)");
		OnAwake();
	}


	/// <summary>
	/// Unity の start
	/// </summary>
	private void Start()
	{
		if (IsManaged && SceneManager.IsAlive)
		{
			IsStartActive = gameObject.activeSelf;
			// A managed scene stays hidden until the manager finishes the switch and calls
			// StartCompleted through Scene.Start.
			if (IsStartActive) gameObject.SetActive(false);
			SceneManager.CloseScene();
		}
		else
		{
			// Scenes placed directly in a Unity scene start at once without the manager.
			StartCompleted();
		}
	}


	/// <summary>
	/// awake から呼ばれる
	/// </summary>
	protected virtual void OnAwake()
	{   
	}


	/// <summary>
	/// start から呼ばれる
	/// </summary>
	protected virtual void OnStart()
	{   
	}


	/// <summary>
	/// update の中で呼ばれる
	/// </summary>
	private void Update()
	{
		OnUpdate();
	}


	/// <summary>
	/// Unityのupdate　の中から呼ばれる
	/// </summary>
	protected virtual void OnUpdate()
	{   
	}
}
