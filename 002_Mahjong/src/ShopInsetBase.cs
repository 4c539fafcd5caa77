using System;
using UnityEngine;

/// <summary>
/// Базовый класс для вкладок в магазине
/// </summary>
public abstract class ShopInsetBase : MonoBehaviour
{
    public string nameInset;

    /// <summary>
    /// Нажатый элемент по ID
    /// </summary>
    public virtual event Action<int> OnItemClick;

    /// <summary>
    /// Tab visibility is the active state of the tab's own game object.
    /// </summary>
    public bool IsActive { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
}
