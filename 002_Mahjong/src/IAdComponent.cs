/*
 * An ad source that loads, reports load or failure, and shows.
 */
using System;

public interface IAdComponent
{
    bool IsLoaded { get; }
    event Action OnFail;
    event Action OnLoaded;
    void Load();
    void Show();
}
