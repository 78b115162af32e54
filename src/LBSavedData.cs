/// <summary>
/// Empty serializable class with no fields, so a serialized instance carries no data.
/// </summary>
[System.Serializable]
public class LBSavedData {

}
