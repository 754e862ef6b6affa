/*
 * Asset mapping each Need to a sprite and colour. Its lookups log an error and fall back when a
 * need has no entry, and a helper builds a labelled, tinted need widget from a prefab.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NeedUIData", menuName = "Data/NeedUI")]
public class NeedUIData : ScriptableObject
{
    [System.Serializable]
    public struct NeedUI
    {
        public Need need;
        [Space]
        public string name;
        public Sprite sprite;
        public Color color;
    }


    [SerializeField]
    NeedUI[] NeedUis = Enum<Need>.Values.Where(NeedExtensions.IsValid).Select(n => new NeedUIData.NeedUI() { need = n, name = n.ToString() }).ToArray();

    public string NeedName(Need need)
    {
        // Uses localization, not the stored name: a need printed as Abc reads the key
        // POPUP_CITYNEEDS_TEXT_ABC.
        return LocalizationUtility.GetTextValue($"POPUP_CITYNEEDS_TEXT_{need.ToString().ToUpper()}");
    }

    public Sprite NeedSprite(Need need)
    {
        return NeedUis.Find(x => x.need == need)
                .Select(x => x.sprite)
                .FromMaybe(() =>
                {
                    Debug.LogErrorFormat("No sprite defined for {0} ({1}) in {2}", need, typeof(Need), GetType());
                    return null;
                })
            ;
    }

    public Color NeedColor(Need need)
    {
        return NeedUis.Find(x => x.need == need)
                .Select(x => x.color)
                .FromMaybe(() =>
                {
                    Debug.LogErrorFormat("No color defined for {0} ({1}) in {2}", need, typeof(Need), GetType());
                    // Missing entries come back magenta.
                    return new Color(1, 0, 1);
                })
            ;
    }

    public GameObject CreateNeedUI(GameObject original, Transform parent, Need need)
    {
        GameObject go = Instantiate(original, parent);
        go.GetComponentInChildren<Text>().text = NeedName(need);

        // The prefab's last Image in hierarchy order is treated as the background.
        Image background = go.GetComponentsInChildren<Image>().Last();
        background.sprite = NeedSprite(need);
        background.color = NeedColor(need);

        return go;
    }
}
