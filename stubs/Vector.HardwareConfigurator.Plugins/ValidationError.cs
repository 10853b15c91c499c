// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001, not the maker's code.
namespace Vector.HardwareConfigurator.Plugins
{
    /// <summary>
    /// Kind of a finding of IHWVariant.Validate; the configurator refuses to write on the filter kinds and Invalid.
    /// </summary>
    public enum ValidationErrorType
    {
        Invalid,
        StatusFilterNotSupported,
        FilterValueNotSupported,
        FilterDuplicate,
        FilterTooManyOrCondition,
        FilterPortsNotSupported,
        FilterTooManyBlocks,
    }

    /// <summary>
    /// One finding of IHWVariant.Validate.
    /// </summary>
    public class ValidationError
    {
        private readonly ValidationErrorType mType;
        private readonly string mText;

        public ValidationError(ValidationErrorType type, string text)
        {
            mType = type;
            mText = text;
        }

        public string GetErrorText()
        {
            return mText;
        }

        public ValidationErrorType GetValidationErrorType()
        {
            return mType;
        }

        public override string ToString()
        {
            return mType + ": " + mText;
        }
    }
}
