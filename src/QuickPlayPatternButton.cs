/*
 * Shows either a try-this label or one class icon, and keeps the selected state as the active flag
 * of a wrapped effect object.
 */
using UnityEngine;

public class QuickPlayPatternButton : MonoBehaviour {
	public GameObject TextTryThis;
	public GameObject IconClassesBase;
	public GameObject[] IconClasses;
	public GameObject Btn;
	public BoxCollider BtnCollider;
	public GameObject SelectedEffect_;
	public CachedGameObjectForNGUI SelectedEffect { get; protected set; }

	void Awake() {
		// Built in Awake, so IsSelected and UpdateInfo need Awake to have run first.
		SelectedEffect = new CachedGameObjectForNGUI(SelectedEffect_);
	}

	public void UpdateInfo(ClassTable.Value class_, bool trythis, bool select) {
		IsSelected = select;
		TextTryThis.SetActive(trythis);
		IconClassesBase.SetActive(!trythis);
		// Needs at least six IconClasses; for a class value of 2, only IconClasses[2] ends up
		// active.
		for (int i = 0; i < 6; i++) {
			IconClasses[i].SetActive(i == (int)class_);
		}
	}
	public bool IsSelected {
		get {
			return SelectedEffect.gameObject.activeSelf;
		}
		set {
			SelectedEffect.AnimationPlayAndShow(value);
		}
	}
}
