/// <summary>
/// How a page's content is hidden on loss: the whole instance, or only its sceneObjectsToDisable.
/// </summary>
public enum BehaviourType
{
	eTurnOffOnTrackingLost,
	eSplitParts
}
