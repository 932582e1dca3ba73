namespace Gallenia.Device.Contracts;

public sealed record Coord(double X, double Y);
