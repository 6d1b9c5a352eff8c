/// <summary>
/// Copies the target's local position onto this transform in LateUpdate, after regular updates have
/// moved it; with no target it does nothing.
/// </summary>
public class UIFollower : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject target;
	protected UnityEngine.Transform cachedTransform;

	void Start()
	{
		this.cachedTransform = this.transform;
	}

	void LateUpdate()
	{
		if (null == target) return;
		if (this.cachedTransform.localPosition != target.transform.localPosition)
			this.cachedTransform.localPosition = target.transform.localPosition;
	}
}
