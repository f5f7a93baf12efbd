/*
 * Looks up scene objects by name with GameObject.Find and pushes values into their NGUI widgets:
 * label text, a progress bar value, or activating a named child object. Each setter returns
 * without doing anything when no object has the given name.
 */
using UnityEngine;

public static class NGUIMisc
{
    static public T getComponent<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go.GetComponent<T>();
    }

    static public void setLabel(string labelName, long text)
    {
        GameObject go = GameObject.Find(labelName);

        if (go == null)
        {
            return;
        }



        UILabel comp = go.GetComponent<UILabel>();
        // The long is converted with ToString, so 1500 shows as "1500" with no digit grouping.
        comp.text = text.ToString();
    }

    static public void setLabel(string labelName, string text)
    {
        GameObject go = GameObject.Find(labelName);

        if (go == null)
        {
            return;
        }



        UILabel comp = go.GetComponent<UILabel>();
        comp.text = text;
    }
    static public void setGrade(string labelName, string fileName)
    {
        GameObject go = GameObject.Find(labelName);

        if (go == null)
        {
            return;
        }


        // FindChild matches the name against the direct children of the found object.
        GameObject newgo =  go.transform.FindChild(fileName).gameObject;

        newgo.SetActive(true);
    }

    static public void setBar(string varName, float value)
    {
        GameObject go = GameObject.Find(varName);

        if (go == null)
        {
            return;
        }

        UIProgressBar comp = go.GetComponent<UIProgressBar>();
        comp.value = value;
    }
}
