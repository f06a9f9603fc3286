/*
 * Declares a source-provider contract that exposes a script string and a separate setter method.
 */
namespace talvira
{
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;

  internal interface IUriAction : ISourceProvider
  {
    string Script();
    void sj(string value);
  }
}
