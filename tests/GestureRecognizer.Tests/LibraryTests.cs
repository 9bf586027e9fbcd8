/*
 * Tests the neural network and gesture libraries directly, with no window. The tests cover
 * back-propagation training, a save and load across decimal separators, precision and recall
 * counts, noisy gesture sets, direction features and index ranking. The first two tests share the
 * Inputs table and the 2-2-1 network from CreateNetwork. The save test changes the thread culture
 * and puts it back in a finally block, so later tests run under the culture they started with.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using MouseGestures;
using MouseGestures.Utilities;
using NeuralNetworks;
using NeuralNetworks.ActivationFunctions;
using NeuralNetworks.Training;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// Rows are matched by index with each test's target rows, in the order 00, 01, 10, 11.
    /// </summary>
    private static readonly double[][] Inputs = { new double[] { 0, 0 }, new double[] { 0, 1 }, new double[] { 1, 0 }, new double[] { 1, 1 } };

    private static NeuralNetwork CreateNetwork(IActivationFunction hidden, IActivationFunction output)
    {
        // Two inputs, a hidden layer of two neurons and an output layer of one; the second array
        // holds one value per neuron, 1 for each, in the shape of the layer sizes.
        return new NeuralNetwork(2, new[] { 2, 1 }, new[] { new double[] { 1, 1 }, new double[] { 1 } },
            new IActivationFunction[] { hidden, output });
    }

    [Fact]
    public void BackPropagationLearnsASmallSetAndStopsAtTheErrorLimit()
    {
        NeuralNetwork net = CreateNetwork(new SigmoidFunction(), new SigmoidFunction());
        // The targets are the logical OR of each input row.
        double[][] outputs = { new double[] { 0 }, new double[] { 1 }, new double[] { 1 }, new double[] { 1 } };
        // The last argument is the 0.01 error limit that the returned error is checked against.
        BackPropagationLearning teacher = new BackPropagationLearning(net, 0.1, 0.5, 0.01);
        List<double> errors = new List<double>();
        // Each epoch's error is collected, so the first can be compared with the last and the
        // count with cycles.
        teacher.EpochEnded += errors.Add;
        int cycles;

        // 20000 is the epoch cap; cycles receives the number of epochs actually run.
        double error = teacher.Train(Inputs, outputs, 20000, out cycles);

        Assert.True(teacher.Converged);
        Assert.True(error < 0.01);
        // The first epoch's error is above the final one, so training lowered it.
        Assert.True(errors[0] > error);
        // One EpochEnded event is raised per cycle, and the last one carries the error that Train
        // returns.
        Assert.Equal(cycles, errors.Count);
        Assert.Equal(error, errors[cycles - 1]);
        for (int i = 0; i < Inputs.Length; i++)
        {
            // Rounding each output to 0 or 1 must give back every target.
            Assert.Equal(outputs[i][0], Math.Round(net.Compute(Inputs[i])[0]));
        }
        // Three target rows against four input rows is a count mismatch that throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => teacher.Train(Inputs, new double[3][], 10, out cycles));
    }

    [Fact]
    public void SavedNetworkLoadsWithItsLayersAndAnswers()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // The four function types are built with parameters such as 2, 0.5 and 1.5, so the load
        // must restore each parameter and not just the type.
        foreach (NeuralNetwork net in new[] {
            CreateNetwork(new BipolarSigmoidFunction(2), new HyperbolicTangentFunction(0.5)),
            CreateNetwork(new SigmoidFunction(0.5), new LinearFunction(1.5)) })
        {
            string path = Path.GetTempFileName();
            try
            {
                // Saved where the decimal separator is a comma, loaded where it is a point.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.True(net.Save(path));
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                NeuralNetwork loaded = new NeuralNetwork(path);

                Assert.Equal(2, loaded.Layers);
                Assert.Equal(2, loaded.Inputs);
                for (int i = 0; i < 2; i++)
                {
                    // The loaded functions must match the saved ones by Equals and by hash code.
                    Assert.Equal(net[i].Function, loaded[i].Function);
                    Assert.Equal(net[i].Function.GetHashCode(), loaded[i].Function.GetHashCode());
                }
                foreach (double[] input in Inputs)
                {
                    // Agreement to 12 decimal places shows that writing with commas and reading
                    // with points kept the weights.
                    Assert.Equal(net.Compute(input)[0], loaded.Compute(input)[0], 12);
                }

                // A neuron with more weights than its count says fails the whole load.
                File.WriteAllText(path, File.ReadAllText(path).Replace("weights=\"3\"", "weights=\"2\""));
                // The failing load reports false rather than throwing.
                Assert.False(loaded.Load(path));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        // A file with only the root element gives a network with no layers, and both string forms
        // print NULL for it.
        NeuralNetwork unbuilt = new NeuralNetwork(XmlReader.Create(new StringReader("<neural_net/>")));
        Assert.Contains("NULL", unbuilt.ToString());
        Assert.Contains("NULL", unbuilt.ToCompleteString());
    }

    [Fact]
    public void PerformanceMonitorCountsAgainstTheThreshold()
    {
        // Both layers pass their input through unchanged, so the output is the input.
        NeuralNetwork net = new NeuralNetwork(1, new[] { 1, 1 }, new[] { new double[1], new double[1] },
            new IActivationFunction[] { new LinearFunction(), new LinearFunction() });
        net[0][0][0] = 1;
        net[1][0][0] = 1;
        PerformanceMonitor monitor = new PerformanceMonitor(net);

        // Positive distances 0, 0.5 and 1; negative distances 0, 1 and 2.
        monitor.Compute(
            new[] { new double[] { 1 }, new double[] { 0.5 }, new double[] { 0 } },
            new[] { new double[] { -1 }, new double[] { 0 }, new double[] { 1 } },
            new[] { new double[] { 1 }, new double[] { 1 }, new double[] { 1 } },
            new[] { new double[] { -1 }, new double[] { -1 }, new double[] { -1 } },
            0.5);
        // With a threshold of 0.5, only the positive at distance 0 counts as true, because 0.5 is
        // not below the threshold. The positives at 0.5 and 1 are false negatives, and the
        // negatives at 1 and 2 are false positives.
        Assert.Equal(1, monitor.TruePositives);
        Assert.Equal(2, monitor.FalseNegatives);
        Assert.Equal(2, monitor.FalsePositives);
        // Precision is 1 / (1 + 2) and recall is 1 / (1 + 2), both one third.
        Assert.Equal(1.0 / 3, monitor.Precision.Value, 12);
        Assert.Equal(1.0 / 3, monitor.Recall.Value, 12);

        // With empty sets every count is 0, and the 0/0 ratios are reported as positive infinity.
        monitor.Compute(new double[0][], new double[0][], new double[0][], new double[0][], 0.5);
        Assert.Equal(0, monitor.TruePositives);
        Assert.Equal(double.PositiveInfinity, monitor.Precision);
        Assert.Equal(double.PositiveInfinity, monitor.Recall);
    }

    [Fact]
    public void NoiseOfAGestureSetIsSizedByItsLargestStep()
    {
        // The largest step, 100 on each axis, lies between the second and third points.
        Gesture gesture = new Gesture("Step", new[] { new PointF(0, 0), new PointF(1, 1), new PointF(101, 101), new PointF(102, 102) });
        // Builds 100 noisy copies of the gesture.
        GestureSet set = new GestureSet(gesture, 100);

        double largest = 0;
        for (int i = 0; i < set.Gestures; i++)
        {
            for (int j = 0; j < gesture.Points; j++)
            {
                // Tracks the largest shift on either axis of any copy's point from the original
                // point.
                largest = Math.Max(largest, Math.Abs(set[i][j].X - gesture[j].X));
                largest = Math.Max(largest, Math.Abs(set[i][j].Y - gesture[j].Y));
            }
        }
        Assert.Equal(100, set.Gestures);
        // Copies are named with the gesture name, an underscore and a zero-based index, so the
        // last of 100 is Step_99.
        Assert.Equal("Step_99", set[99].Name);
        // The noise must reach at least 10 somewhere in the set and stay within a third of the
        // largest step of 100.
        Assert.InRange(largest, 10, 100 / 3.0);
    }

    [Fact]
    public void FeaturesAreTheDirectionsOfTheSegments()
    {
        Gesture corner = new Gesture("Corner", new[] { new PointF(0, 0), new PointF(10, 0), new PointF(10, 10) });

        // Two segments give four values, an x and y direction for each.
        double[] features = corner.ExtractFeatures(4);

        // Right along x gives (1, 0), then down along y gives (0, 1).
        Assert.Equal(new double[] { 1, 0, 0, 1 }, features, new Tolerance());
        // The length follows the requested count, not the number of segments.
        Assert.Equal(10, corner.ExtractFeatures(10).Length);
        // The same shape fifty times larger gives the same features, so only direction counts, not
        // size.
        Assert.Equal(corner.ExtractFeatures(10), new Gesture("Large", new[] { new PointF(0, 0), new PointF(500, 0), new PointF(500, 500) }).ExtractFeatures(10), new Tolerance());
    }

    [Fact]
    public void LeastAndGreatestThreeListTheirIndexesInOrder()
    {
        Assert.Equal(new[] { 0, 1, 2 }, Mathematics.GetLeastThree(new double[] { 1, 2, 3, 4 }));
        // Indexes come in ascending order of value: 1 at index 3, then 2 at index 1, then 3 at
        // index 2.
        Assert.Equal(new[] { 3, 1, 2 }, Mathematics.GetLeastThree(new double[] { 5, 2, 3, 1 }));
        // With only two values, just the first two indexes are checked.
        Assert.Equal(new[] { 1, 0 }, new List<int>(Mathematics.GetLeastThree(new double[] { 2, 1 })).GetRange(0, 2));
        Assert.Equal(new[] { 0, 1, 2 }, Mathematics.GetGreatestThree(new double[] { 5, 4, 3 }));
        // Descending order of value: 5, 4, then 2 at index 3.
        Assert.Equal(new[] { 0, 1, 3 }, Mathematics.GetGreatestThree(new double[] { 5, 4, 1, 2 }));
    }

    /// <summary>
    /// Compares doubles within 1e-9, so computed features can match exact expected values.
    /// </summary>
    private class Tolerance : IEqualityComparer<double>
    {
        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) < 1e-9;
        }

        public int GetHashCode(double value)
        {
            // A constant hash keeps values that compare as near-equal in the same bucket.
            return 0;
        }
    }
}
