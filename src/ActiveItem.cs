/// <summary>
/// The active items changed.
/// </summary>
public delegate void ActiveItem();
