/*
 * Attaches itself as a child of an enemy. Each frame it sets its fill to the enemy's share of
 * health and turns to face the main camera.
 */
using UnityEngine;
using UnityEngine.UI;
using Dungeon.Game;

/// <summary>
/// HP-бар над врагом. Создаётся через Init() после инициализации Enemy.
/// </summary>
public class EnemyHPBar : MonoBehaviour
{
    [SerializeField] private Image fill;
    private Enemy enemy;

    public void Init(Enemy e)
    {
        enemy = e;
        transform.SetParent(enemy.transform);
        transform.localPosition = new Vector3(0f, 0.7f, 0f);
        transform.localScale    = Vector3.one * 0.012f;
    }

    private void LateUpdate()
    {
        if (enemy == null || fill == null) return;
        // The float cast avoids integer division, so 30 of 40 HP gives 0.75 instead of 0.
        fill.fillAmount = (float)enemy.CurrentHp / enemy.MaxHp;
        if (Camera.main != null)
            transform.rotation = Camera.main.transform.rotation;
    }
}
