namespace System.Common
{
    /// <summary>
    /// Receives a short message each time a load or save makes progress.
    /// </summary>
    public delegate void OnIOActivityProgress(string message);
}
