namespace System.Common
{
    /// <summary>
    /// Receives the input of a layer or network and the outputs it computed from it.
    /// </summary>
    public delegate void OnOutputsComputed(double[] input, double[] output);
}
