namespace Gallenia.Device.Contracts;

public enum AuthenticationMethod
{
    UsernamePassword,
    KeyFile
}
