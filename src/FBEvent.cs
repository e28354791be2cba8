/// <summary>
/// A callback that takes one Evrera.Net.BaseModel and returns nothing.
/// </summary>
public delegate void FBEvent(Evrera.Net.BaseModel m);
