namespace System.Common
{
    /// <summary>
    /// Receives the input of a neuron and the output it computed from it.
    /// </summary>
    public delegate void OnOutputComputed(double[] input, double output);
}
