/*
 * First wizard step. It shows fixed terms of use, and continuing is allowed only while the
 * Accepted flag is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WelcomeStepViewModel : WizardStepViewModel
{
    public override string Title => "به پاتیکا خوش آمدید";
    public override string Subtitle => "پیش از شروع، قوانین استفاده از دستگاه را مطالعه و تأیید کنید.";

    public string Terms { get; } =
        "۱. این دستگاه برای ضبط و نمایش تصاویر دوربین‌های مداربسته طراحی شده و استفاده از آن باید مطابق قوانین حریم خصوصی باشد.\n" +
        "۲. تصاویر روی هاردهای دستگاه به‌صورت رمزنگاری‌شده ذخیره می‌شوند و بدون همین دستگاه قابل مشاهده نیستند.\n" +
        "۳. برای خدمات گارانتی، شرکت پشتیبان نمونه امکان بازیابی تصاویر از هارد دستگاه معیوب را دارد.\n" +
        "۴. در صورت اتصال به اینترنت، دستگاه اطلاعات فنی خود (سریال، نسخه، لایسنس، وضعیت هارد و دوربین‌ها) را برای پشتیبانی و گارانتی به سرور پاتیکا ارسال می‌کند. تصاویر ارسال نمی‌شوند.\n" +
        "۵. لایسنس دستگاه به سخت‌افزار همین دستگاه گره خورده و قابل انتقال نیست.";

    [ObservableProperty]
    private bool _accepted;

    /// <summary>
    /// Each change to Accepted copies its value into CanContinue. Unchecking the box therefore
    /// blocks continuing again, and this is the only place where this step sets CanContinue.
    /// </summary>
    partial void OnAcceptedChanged(bool value) => CanContinue = value;
}
