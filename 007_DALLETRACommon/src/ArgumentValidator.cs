using System;
using DALLETRA.Extensions;

namespace DALLETRA.Common
{
    /// <summary>
    /// Validates arguments according for use in argument exception guards. The validated values are taken to be the first argument (use a variable if you need something else).
    /// </summary>
    public static class ArgumentValidator
    {
        /// <summary>
        /// Shared by the null-or-empty and empty-only checks so both report the same message.
        /// </summary>
        private static readonly String s_emptyString = "String argument is empty";

        /// <summary>
        /// Checks if a string argument is null or empty and throws an exception if it is.
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="argumentName"></param>
        private static void InternalCheckForNullString(String argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }

            // Separate from the null check so callers see ArgumentNullException for null and
            // ArgumentException for "".
            if (argument.Length == 0)
            {
                throw new ArgumentException(s_emptyString, argumentName);
            }
        }

        /// <summary>
        /// Checks if a reference argument is null and throws an exception if it is.
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="argumentName"></param>
        private static void InternalCheckForNullReference(Object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Checks if a string is the empty string ("") and throws an exception if it is.
        /// </summary>
        /// <param name="argument">The field being checked.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        public static void CheckForEmptyString(String argument, string argumentName)
        {
            // Only check to make sure the argumentName isn't null, empty, or otherwise bad... we actually want to be able to check an empty string and honour that.
            InternalCheckForNullString(argumentName, "argumentName");

            // Null is accepted on purpose here; only the empty string is rejected.
            if (argument != null)
            {
                if (argument.Length == 0)
                {
                    throw new ArgumentException(s_emptyString, argumentName);
                }
            }
        }

        /// <summary>
        /// Checks if a string is consists only of alphanumeric characters and throws an exception if it does not.
        /// </summary>
        /// <param name="argument">The field being checked.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        public static void CheckForAlphanumericString(String argument, string argumentName)
        {
            // Only check to make sure the argumentName isn't null, empty, or otherwise bad... we let the argument be the argument, for better or worse.
            InternalCheckForNullString(argumentName, "argumentName");

            // Null passes; only non-null text is tested for alphanumeric characters.
            if (argument != null)
            {
                if (!argument.IsAlphanumeric())
                {
                    throw new ArgumentException("String argument contains non-alphanumeric characters", argumentName);
                }
            }
        }

        /// <summary>
        /// Checks if a string is null and throws an exception if it is null or if it is empty.
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="argumentName"></param>
        public static void CheckForNullString(String argument, string argumentName)
        {
            // Only check to make sure the argumentName isn't null, empty, or otherwise bad... we let the argument be the argument, for better or worse.
            InternalCheckForNullString(argumentName, "argumentName");

            // The name is validated first, so a bad argument name is reported before the argument
            // itself.
            InternalCheckForNullString(argument, argumentName);
        }

        /// <summary>
        /// Checks if an object argument is null and throws an exception if it is null.
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="argumentName"></param>
        public static void CheckForNullReference(Object argument, string argumentName)
        {
            // Only check to make sure the argumentName isn't null, empty, or otherwise bad... we let the argument be the argument, for better or worse.
            InternalCheckForNullString(argumentName, "argumentName");

            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Checks if an enumerated type value exists within that enumerated type and throws an exception if it does not.
        /// </summary>
        /// <param name="enumType">The enumerated type.</param>
        /// <param name="argument">The value being checked against the enumerated type.</param>
        /// <param name="argumentName">The name of the argument being checked.</param>
        public static void CheckForInvalidEnum(Type enumType, Object argument, string argumentName)
        {
            InternalCheckForNullString(argumentName, "argumentName");
            InternalCheckForNullReference(enumType, "enumType");
            // A null value is reported under the fixed name "argument" rather than argumentName.
            InternalCheckForNullReference(argument, "argument");

            // Checked before Enum.IsDefined so a non-enum type gives a clear message instead of
            // the framework's error.
            if (!typeof(Enum).IsAssignableFrom(enumType))
            {
                throw new ArgumentException("Type does not derive from Enum");
            }

            // Only exact declared values pass; combined flag values that are not declared fail.
            if (!Enum.IsDefined(enumType, argument))
            {
                throw new ArgumentOutOfRangeException(argumentName);
            }
        }

        /// <summary>
        /// Checks if a numeric value lies outside the range given by the minimum and maximum and throws an exception if it does.
        /// </summary>
        /// <param name="index">The index to check.</param>
        /// <param name="minimum">The minimum value of index to check.</param>
        /// <param name="maximum">The maximum value of index to check.</param>
        /// <param name="argumentName"></param>
        public static void CheckForIndexOutOfRange(int index, int minimum, int maximum, string argumentName)
        {
            InternalCheckForNullString(argumentName, "argumentName");

            // Both bounds are inclusive: with minimum 0 and maximum 9, 9 passes and 10 throws.
            if (index < minimum || index > maximum)
            {
                throw new ArgumentOutOfRangeException(argumentName);
            }
        }

        /// <summary>
        /// Checks if a numeric value is below the minimum and throws an exception if it is.
        /// </summary>
        /// <param name="index">The index to check.</param>
        /// <param name="minimum">The minimum value of index to check.</param>
        /// <param name="argumentName"></param>
        public static void CheckForIndexOutOfRange(int index, int minimum, String argumentName)
        {
            InternalCheckForNullString(argumentName, "argumentName");

            // The minimum is inclusive: with minimum 1, 1 passes and 0 throws.
            if (index < minimum)
            {
                throw new ArgumentOutOfRangeException(argumentName);
            }
        }
    }
}
