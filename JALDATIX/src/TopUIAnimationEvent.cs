/// <summary>
/// Event carrying an isActive flag; Data sets it and returns the same event, so calls can be
/// chained.
/// </summary>
public class TopUIAnimationEvent : Subject<TopUIAnimationEvent>
{
  public bool isActive;

  public TopUIAnimationEvent Data(bool isActive)
  {
    this.isActive = isActive;
    return this;
  }
}
