/*
 * Shows buff icons for the session. Awake loads every buff's name, description and colour from
 * Resources/Buffs/buffs into buffData, keyed by id. Start rebuilds a ring icon in the buff column
 * for each buff GameSession already records. ShowPickup, called when an item is picked up, fills
 * the pickup panel and adds the matching ring. AddBuffRow keeps one icon per id in buffRows, which
 * ClearAllRows empties. Start relies on Awake having filled buffData first, because rows for
 * unknown ids are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuffHUD : MonoBehaviour
{
    [Header("Плашка нового предмета")]
    [SerializeField] private GameObject    pickupPanel;
    [SerializeField] private TextMeshProUGUI pickupTitle;
    [SerializeField] private TextMeshProUGUI pickupDesc;
    [SerializeField] private Button        pickupCloseBtn;

    [Header("Столбик баффов")]
    [SerializeField] private RectTransform buffColumn;

    /// <summary>
    /// Set in Awake by the first instance; any later copy destroys its whole GameObject.
    /// </summary>
    public static BuffHUD Instance { get; private set; }

    [System.Serializable]
    private class BuffEntryJson
    {
        public string id, name, desc;
        public float  r, g, b;
    }

    [System.Serializable]
    private class BuffListJson
    {
        public BuffEntryJson[] buffs;
    }

    private Dictionary<string, BuffEntryJson> buffData = new Dictionary<string, BuffEntryJson>();
    private Dictionary<string, GameObject>    buffRows = new Dictionary<string, GameObject>();

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        LoadJson();
        pickupPanel?.SetActive(false);
        pickupCloseBtn?.onClick.AddListener(() => pickupPanel?.SetActive(false));
    }

    void Start()
    {
        // Falls back to a direct child named BuffColumn when the field is unset; if neither
        // exists, AddBuffRow adds nothing.
        if (buffColumn == null) buffColumn = transform.Find("BuffColumn") as RectTransform;

        if (GameSession.Instance == null) return;
        if (GameSession.Instance.BuffOddRestore)   AddBuffRow("odd_restore");
        if (GameSession.Instance.BuffBonusRoll)    AddBuffRow("bonus_roll");
        if (GameSession.Instance.BuffExtendedCrit) AddBuffRow("extended_crit");
    }

    public void ClearAllRows()
    {
        foreach (var go in buffRows.Values)
            if (go != null) Destroy(go);
        buffRows.Clear();
        pickupPanel?.SetActive(false);
    }

    public void ShowPickup(string id)
    {
        // An id that is not in buffs.json shows neither the panel nor a ring.
        if (!buffData.TryGetValue(id, out var data)) return;
        if (pickupTitle) pickupTitle.text = data.name;
        if (pickupDesc)  pickupDesc.text  = data.desc;
        pickupPanel?.SetActive(true);
        AddBuffRow(id);
    }

    void AddBuffRow(string id)
    {
        // A buff picked up twice, or already restored in Start, keeps its single icon.
        if (buffRows.ContainsKey(id)) return;
        if (buffColumn == null) return;
        if (!buffData.TryGetValue(id, out var data)) return;

        var color = new Color(data.r, data.g, data.b);

        // Просто кольцо такого же цвета, как на карте
        var go = new GameObject(id);
        go.transform.SetParent(buffColumn, false);
        var rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(48, 48);

        // The LayoutElement pins the icon at 48 by 48, so a layout on the column cannot stretch or
        // shrink it.
        var le = go.AddComponent<LayoutElement>();
        le.preferredWidth  = 48;
        le.preferredHeight = 48;
        le.minWidth        = 48;
        le.minHeight       = 48;

        var img = go.AddComponent<Image>();
        img.sprite = MakeRing(color);
        img.color  = Color.white;
        img.preserveAspect = true;

        buffRows[id] = go;
    }

    void LoadJson()
    {
        var jsonFile = Resources.Load<TextAsset>("Buffs/buffs");
        if (jsonFile == null) { Debug.LogError("BuffHUD: Resources/Buffs/buffs.json не найден"); return; }
        var data = JsonUtility.FromJson<BuffListJson>(jsonFile.text);
        // A repeated id overwrites the earlier entry, so the last one in the JSON wins.
        foreach (var e in data.buffs) buffData[e.id] = e;
    }

    // Круглое кольцо без заливки, как на карте
    Sprite MakeRing(Color color)
    {
        // 31.5 is the midpoint of pixels 0 to 63. Pixels whose distance from it lies between 18
        // and 30 take the buff colour, and the rest stay transparent. Pixel (31, 5) is about 26.5
        // away and is coloured; pixel (31, 0) is about 31.5 away and is not. At 64 pixels per unit
        // the sprite is one unit wide.
        float center = 31.5f;
        var tex = new Texture2D(64, 64, TextureFormat.RGBA32, false);
        var pixels = new Color[64 * 64];

        for (int py = 0; py < 64; py++)
        {
            for (int px = 0; px < 64; px++)
            {
                float dx = px - center, dy = py - center;
                float dist = Mathf.Sqrt(dx * dx + dy * dy);
                pixels[py * 64 + px] = (dist <= 30f && dist >= 18f)
                    ? new Color(color.r, color.g, color.b, 1f)
                    : new Color(0, 0, 0, 0);
            }
        }

        tex.SetPixels(pixels);
        tex.Apply();
        return Sprite.Create(tex, new Rect(0, 0, 64, 64), Vector2.one * 0.5f, 64);
    }
}
