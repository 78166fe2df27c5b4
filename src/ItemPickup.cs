/*
 * A floor pickup that grants a buff. Init stores the buff id and draws a ring in that buff's
 * colour from Resources/Buffs/buffs. While the game is in exploration, Update compares the
 * player's grid cell with GridPosition each frame. On a match it records the buff in GameSession,
 * plays the inventory sound, shows the BuffHUD panel and destroys itself.
 */
using UnityEngine;
using Dungeon.Core;
using Dungeon.Game;

public class ItemPickup : MonoBehaviour
{
    public string      buff;
    /// <summary>
    /// Set by the spawner; the sprite's world position is separate and is not derived from it here.
    /// </summary>
    public Vector2Int  GridPosition;

    [System.Serializable]
    private class BuffEntryJson
    {
        public string id;
        public float r, g, b;
    }

    [System.Serializable]
    private class BuffListJson
    {
        public BuffEntryJson[] buffs;
    }

    public void Init(string buffType)
    {
        buff = buffType;

        var color = LoadColor(buffType);
        var sr = gameObject.AddComponent<SpriteRenderer>();
        sr.sortingOrder = 60;
        sr.color        = Color.white;
        sr.sprite       = MakeRing(color);
    }

    Color LoadColor(string id)
    {
        var jsonFile = Resources.Load<TextAsset>("Buffs/buffs");
        // White is used when the JSON cannot be loaded or no entry has this id.
        if (jsonFile == null) return Color.white;

        var data = JsonUtility.FromJson<BuffListJson>(jsonFile.text);
        foreach (var b in data.buffs)
            if (b.id == id) return new Color(b.r, b.g, b.b);

        return Color.white;
    }

    void Update()
    {
        if (Player.Instance == null) return;

        var gm = GameManager.Instance;
        // Nothing is picked up during combat, even if the player stands on the cell.
        if (gm == null || gm.CurrentState != GameState.Exploration) return;

        if (Player.Instance.GridPosition == GridPosition)
            PickUp();
    }

    void PickUp()
    {
        if (GameSession.Instance != null)
            GameSession.Instance.AcquireBuff(buff);

        AudioManager.Instance?.PlayInventory();
        BuffHUD.Instance?.ShowPickup(buff);
        Destroy(gameObject);
    }

    Sprite MakeRing(Color color)
    {
        float center = 31.5f;
        var tex = new Texture2D(64, 64, TextureFormat.RGBA32, false);
        var pixels = new Color[64 * 64];

        for (int py = 0; py < 64; py++)
        {
            for (int px = 0; px < 64; px++)
            {
                float dx   = px - center, dy = py - center;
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
