/// <summary>
/// Callback signature that carries the sender and the name of the property that changed.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
