using System.ComponentModel.DataAnnotations;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Valid when the request names at least one stream URL (record or display), and each given URL is absolute.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
public sealed class AtLeastOneStreamUrlAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext context)
    {
        if (value is string text && !string.IsNullOrWhiteSpace(text) && !Uri.TryCreate(text, UriKind.Absolute, out _))
            return new ValidationResult($"{context.MemberName} is not a valid stream URL.", [context.MemberName ?? ""]);
        if (context.ObjectInstance is CameraStreamsRequest request
            && string.IsNullOrWhiteSpace(request.RecordStream) && string.IsNullOrWhiteSpace(request.DisplayStream))
            return new ValidationResult("At least one stream URL is required.", [context.MemberName ?? ""]);
        return ValidationResult.Success;
    }
}
