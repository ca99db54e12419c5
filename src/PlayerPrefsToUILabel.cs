/*
 * Writes a PlayerPrefs value into a UILabel once at Start, wrapped in prefix and postfix. The
 * label comes from the inspector or from the same object. If neither has one, it logs an error and
 * writes nothing.
 */
using UnityEngine;

public enum PlayerPrefsToUILabel_Type { Int, Float, String };

public class PlayerPrefsToUILabel : MonoBehaviour {

    [Header("UILabel")]
    public UILabel labelUI;

    [Header("PlayerPrefs Settings")]
    public PlayerPrefsToUILabel_Type type;
    public string playerPrefsKey;
    public string defaultValue;

    [Header("Prefix / Postfix")]
    public string prefix = string.Empty;
    public string postfix = string.Empty;


    void Start()
    {
        if (labelUI == null)
        {
            labelUI = GetComponent<UILabel>();
            if (labelUI == null)
            {
                Debug.LogError("labelUI == null");
                return;
            }
        }

        labelUI.text = prefix + GetPlayerPrefsValue() + postfix;
    }

    /// <summary>
    /// A missing key returns defaultValue as written, whatever the type. Otherwise the getter
    /// matching type reads the value and turns it into text, so an Int of 5 with prefix "x" shows
    /// "x5". The last return only covers a type outside the three enum values.
    /// </summary>
    string GetPlayerPrefsValue()
    {
       if (PlayerPrefs.HasKey(playerPrefsKey) == false)
        {
            return defaultValue;
        }

        if (type == PlayerPrefsToUILabel_Type.Int)
        {
            return PlayerPrefs.GetInt(playerPrefsKey) + string.Empty;
        }
        if (type == PlayerPrefsToUILabel_Type.Float)
        {
            return PlayerPrefs.GetFloat(playerPrefsKey) + string.Empty;
        }
        if (type == PlayerPrefsToUILabel_Type.String)
        {
            return PlayerPrefs.GetString(playerPrefsKey);
        }

        return defaultValue;
    }

}
