/// <summary>
/// One context action of a ClActionable: the names of its test and action methods, set in the
/// prefab, the delegates RefreshActions binds to them, and the label its menu button shows.
/// </summary>
[System.Serializable]
public class Action {
    public string label;
    public string testName;
    public string actionName;
    [System.NonSerialized]
    public System.Delegate testMethod;
    [System.NonSerialized]
    public System.Delegate actionMethod;
}
