/// <summary>
/// One state of a controller's state machine.
/// </summary>
public interface IState
{
    string GetName { get; }
    void OnEnter(string oldState, object args);
    void OnUpdate(float deltaTime);
    void OnEscape();
    void OnExit(string newState);
}
