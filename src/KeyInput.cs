using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One key binding. The bound key is kept in PlayerPrefs under the name of its Key; the
/// constructor runs in a GameMan field initializer, so it leaves PlayerPrefs alone.
/// </summary>
public class KeyInput {
    private Key index;
    public string functionName;
    public bool repeat; // held keys count on every frame
    public bool editable;
    public KeyCode key;
    private string prefKey;

    public KeyInput(Key index, string functionName, bool repeat, bool editable) {
        this.index = index;
        this.functionName = functionName;
        this.repeat = repeat;
        this.editable = editable;
        prefKey = index.ToString();
    }

    /// <summary>
    /// False when no binding has been saved.
    /// </summary>
    public bool GetPrefKey(out KeyCode key) {
        if (PlayerPrefs.HasKey(prefKey)) {
            key = (KeyCode)PlayerPrefs.GetInt(prefKey);
            return true;
        }
        key = KeyCode.None;
        return false;
    }

    public void SetKey(KeyCode key) {
        this.key = key;
        PlayerPrefs.SetInt(prefKey, (int)key);
    }

    public void SetDefault(Dictionary<Key, KeyCode> defaultMap) {
        SetKey(defaultMap[index]);
    }
}
