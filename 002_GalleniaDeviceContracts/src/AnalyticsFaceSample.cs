/*
 * Bounding box of one detected face plus its match score.
 */
namespace Gallenia.Device.Contracts;
public sealed record AnalyticsFaceSample(double Left, double Top, double Right, double Bottom, double Match);
