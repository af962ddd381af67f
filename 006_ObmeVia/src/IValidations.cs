/*
 * Validation rules for a setting value: length bounds, a regular expression and the message shown
 * when it fails.
 */
namespace ObmeVia
{
  public interface IValidations
  {
    int MinLength { get; }

    int MaxLength { get; }

    string RegexExp { get; }

    string ErrorMessage { get; }
  }
}
