/*
 * Data for one portrait prefab: its name, the anchored start and end positions it slides between,
 * and the Resources folder its sprites load from.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterPortrait : MonoBehaviour
{
    public string PortraitName;
    public Vector3 StartRectPos;
    public Vector3 EndRectPos;
    public string PortraitPath;

    //从Resources中按路径加载立绘图片
    public void SetCharacterPortait(string portraitName)
    {
        // The path is the folder, a slash, then the name. If loading fails, the current sprite is
        // kept and an error is logged.
        Sprite portrait = Resources.Load<Sprite>(PortraitPath + "/" + portraitName);
        if (portrait != null)
        {
            GetComponent<Image>().sprite = portrait;
        }
        else
        {
            Debug.LogError("PathError");
        }
    }
}
