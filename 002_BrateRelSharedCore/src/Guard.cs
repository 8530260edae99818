using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core
{
    /// <summary>
    ///     This class is intended to throw exceptions in situations according to the supplied conditions.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// A single static logger named after Guard is shared by every guard, so all entries appear
        /// under this one logger regardless of which class failed.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof (Guard));

        /// <summary>
        ///     Extension method to ensure the supplied nullable object is not null.
        /// </summary>
        /// <typeparam name="TValue">The base type.</typeparam>
        /// <param name="value">        The nullable that should not be null.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <returns>An instance of the value parameter that is known to not be null.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="value"/> == null.</exception>
        [StringFormatMethod("message")]
        public static TValue GetValueOrThrow<TValue>(this TValue? value, string paramName, string message = null,
                                                     object formatArg1 = null, object formatArg2 = null,
                                                     object formatArg3 = null,
                                                     [CallerMemberName] string caller = null,
                                                     [CallerFilePath] string callerSourceFile = null,
                                                     [CallerLineNumber] int callerLine = -1) where TValue : struct
        {
            // A nullable with a value passes untouched, and no text is built in that case.
            if (value.HasValue)
            {
                // Returning Value unwraps the nullable, so the caller receives a plain TValue.
                return value.Value;
            }

            // The message is formatted only when it contains non-whitespace text. A null message
            // stays null, and "+=" below then yields just the caller suffix, since concatenating
            // null gives an empty string.
            if (string.IsNullOrWhiteSpace(message) == false)
            {
                // Format the passed in message
                message = string.Format(message, formatArg1, formatArg2, formatArg3);
            }

            // This suffix starts with a space, unlike the "--Caller" suffix in the other guards.
            // With caller "Load", file "Foo.cs" and line 12, the appended text is " Caller: Load
            // at Foo.cs line 12".
            message += string.Format(" Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

            // The exception is thrown inside a try block only so that the catch can log it at
            // fatal level, with its stack trace filled in, before it leaves this method. The bare
            // "throw;" passes the same exception object on to the caller. Every guard below that
            // logs follows this same pattern.
            try
            {
                // The parameter name is carried as ParamName on the thrown exception.
                throw new ArgumentNullException(paramName, message);
            }
            catch (Exception e)
            {
                s_Log.Fatal(string.Format("GetValueOrThrow: Throwing ArgumentNullException:{0}:{1} on type:{2}.", paramName, message, typeof (Nullable<TValue>)), e);
                // The bare rethrow keeps the stack trace captured at the throw above. Replacing it
                // with "throw e;" would reset the trace so it starts at this line.
                throw;
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied string is not null or empty.
        /// </summary>
        /// <param name="value">        The string.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="formatMessage">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg4">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg5">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg6">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <returns>An instance of the value parameter that is known to not be null or Empty. JetBrains attribute <see cref="NotNullAttribute"/>.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="value"/> == null.</exception>
        [ContractAnnotation("value:null => halt")]
        [StringFormatMethod("formatMessage")]
        [NotNull]
        public static string GetValueOrThrow(this string value,
                                             string paramName, string formatMessage = null,
                                             object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                             object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                                             [CallerMemberName] string caller = null,
                                             [CallerFilePath] string callerSourceFile = null,
                                             [CallerLineNumber] int callerLine = -1)
        {
            // Only null is rejected here. An empty or whitespace string is returned unchanged;
            // GetNonEmptyValueOrThrow is the variant that rejects those.
            if (value == null)
            {
                // Formatting runs for any non-null message, including an empty one. Braces that
                // are not valid placeholders make string.Format throw FormatException before the
                // ArgumentNullException is raised.
                if (formatMessage != null)
                {
                    // Format the passed in message
                    formatMessage = string.Format(formatMessage, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
                }

                // The suffix is appended whether or not a message was given, so every exception
                // text ends with the calling member, file and line. When callerLine is -1, no line
                // number was supplied by the compiler.
                formatMessage += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // A null string is reported as ArgumentNullException carrying the parameter
                    // name.
                    throw new ArgumentNullException(paramName, formatMessage);
                }
                catch (Exception e)
                {
                    s_Log.Fatal("GetValueOrThrow: Throwing ArgumentNullException:" + paramName + ":" + formatMessage, e);
                    throw;
                }
            }

            // Any non-null string is returned unchanged, which lets the call be used inline in an
            // assignment.
            return value;
        }

        /// <summary>
        ///     Extension method to ensure the supplied string is not null or empty.
        /// </summary>
        /// <param name="value">        The string.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="formatMessage">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg4">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg5">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg6">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <returns>An instance of the value parameter that is known to not be null or Empty. JetBrains attribute <see cref="NotNullAttribute"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="value"/> is null, empty or whitespace.</exception>
        [ContractAnnotation("value:null => halt")]
        [StringFormatMethod("formatMessage")]
        [NotNull]
        public static string GetNonEmptyValueOrThrow(this string value,
                                                     string paramName, string formatMessage = null,
                                                     object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                                     object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                                                     [CallerMemberName] string caller = null,
                                                     [CallerFilePath] string callerSourceFile = null,
                                                     [CallerLineNumber] int callerLine = -1)
        {
            // This rejects null, empty, and whitespace-only input, so "" and "   " both throw
            // ArgumentOutOfRangeException. None of these cases throw ArgumentNullException.
            if (string.IsNullOrWhiteSpace(value))
            {
                if (formatMessage != null)
                {
                    // Format the passed in message
                    formatMessage = string.Format(formatMessage, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
                }

                // The caller suffix is appended even when no message was given.
                formatMessage += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // An empty or whitespace string counts as out of range rather than as null.
                    throw new ArgumentOutOfRangeException(paramName, formatMessage);
                }
                catch (Exception e)
                {
                    // The log entry is written before the rethrow, so every failed call leaves one
                    // fatal entry.
                    s_Log.Fatal("GetNonEmptyValueOrThrow: Throwing ArgumentNullException:" + paramName + ":" + formatMessage, e);
                    throw;
                }
            }

            // The returned string is known to contain at least one non-whitespace character.
            return value;
        }

        /// <summary>
        ///     Extension method to ensure the supplied object is not null.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">        The object that should not be null. JetBrains attribute <see cref="NoEnumerationAttribute"/>.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="formatMessage">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg4">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg5">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg6">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentNullException">If value == null.</exception>
        [ContractAnnotation("value:null => halt")]
        [StringFormatMethod("formatMessage")]
        public static void IsNotNull<T>([NoEnumeration]T value, [CallerArgumentExpression(nameof(value))] string paramName = null, string formatMessage = null,
                                        object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                        object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                                        [CallerMemberName] string caller = null,
                                        [CallerFilePath] string callerSourceFile = null,
                                        [CallerLineNumber] int callerLine = -1)
            where T : class
        {
            // The null test is a reference comparison, which the class constraint allows.
            if (value == null)
            {
                // The message is formatted only when it is non-null, and up to six arguments are
                // available.
                if (formatMessage != null)
                {
                    // Format the passed in message
                    formatMessage = string.Format(formatMessage, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
                }

                // The suffix ends the text in every case, including when no message was given.
                formatMessage += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                // The exception is thrown and caught here only so that it can be logged with a
                // stack trace before being rethrown unchanged.
                try
                {
                    // The text given to the exception is the fully formatted message.
                    throw new ArgumentNullException(paramName, formatMessage);
                }
                catch (Exception e)
                {
                    // The static type T is recorded because a null value has no runtime type to
                    // report.
                    s_Log.Fatal(string.Format("IsNotNull: Throwing ArgumentNullException:{0}:{1} on type:{2}", paramName, formatMessage, typeof (T)), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method that returns the object as the supplied type or throws an <see cref="ArgumentException"/>.
        /// </summary>
        /// <typeparam name="T">The type the object should be.</typeparam>
        /// <param name="value">        The object.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="formatMessage">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg4">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg5">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg6">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <returns>The value as the expected type or throws an <see cref="ArgumentException"/>. Attribute <see cref="ContractAnnotationAttribute"/> is set.</returns>
        /// <exception cref="ArgumentException">If value cannot be cast to <typeparamref name="T"/>.</exception>
        [ContractAnnotation("value:null => halt; value:notnull => notnull")]
        [StringFormatMethod("formatMessage")]
        public static T Is<T>([NoEnumeration]this object value,
                              string paramName, string formatMessage = null,
                              object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                              object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                              [CallerMemberName] string caller = null,
                              [CallerFilePath] string callerSourceFile = null,
                              [CallerLineNumber] int callerLine = -1)
            where T : class
        {
            // The pattern match fails for null, so a null value throws ArgumentException rather
            // than ArgumentNullException. A non-null object of an unrelated type takes the same
            // path.
            if (value is T val)
            {
                // The object is returned already cast to T, saving the caller a second cast.
                return val;
            }

            // The message is formatted only when it is non-null, with up to six arguments.
            if (formatMessage != null)
            {
                // Format the passed in message
                formatMessage = string.Format(formatMessage, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
            }

            // The suffix ends the text in every case, including when no message was given.
            formatMessage += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

            try
            {
                // For ArgumentException, the message comes before the parameter name in the
                // argument order, the reverse of ArgumentNullException.
                throw new ArgumentException(formatMessage, paramName);
            }
            catch (Exception e)
            {
                // The rejected value is written into the log text through its ToString, which
                // makes it visible in the log whenever the cast fails.
                s_Log.Fatal(string.Format("Is<{0}>: Throwing ArgumentException:{1}:{2} on value:{3}", typeof (T).GetFullName(), paramName, formatMessage, value), e);
                throw;
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied nullable object is not null.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">        The nullable that should not be null. </param>
        /// <param name="paramName">    The name of the parameter that is coming in. </param>
        /// <param name="formatMessage">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg4">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg5">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg6">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="value"/> == null.</exception>
        [ContractAnnotation("value:null => halt")]
        [StringFormatMethod("formatMessage")]
        public static void IsNotNull<T>(T? value, [CallerArgumentExpression(nameof(value))] string paramName = null, string formatMessage = null,
                                        object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                        object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                                        [CallerMemberName] string caller = null,
                                        [CallerFilePath] string callerSourceFile = null,
                                        [CallerLineNumber] int callerLine = -1) where T : struct
        {
            // This overload exists for Nullable<T>, because the class-constrained overload cannot
            // accept a value type. The two are told apart at compile time by the generic
            // constraint.
            if (value.HasValue == false)
            {
                if (formatMessage != null)
                {
                    // Format the passed in message
                    formatMessage = string.Format(formatMessage, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
                }

                // The caller suffix is appended even when no message was given.
                formatMessage += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // The parameter name is carried as ParamName on the thrown exception.
                    throw new ArgumentNullException(paramName, formatMessage);
                }
                catch (Exception e)
                {
                    // Nullable<T> is logged as the type, because the value itself has no value to
                    // show.
                    s_Log.Fatal(string.Format("IsNotNull: Throwing ArgumentNullException:{0}:{1} on type:{2}", paramName, formatMessage, typeof (Nullable<T>)), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied object is not null or empty.
        /// </summary>
        /// <param name="collection">   The list that should not be null or empty. JetBrains attribute <see cref="NoEnumerationAttribute"/>.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>. Optional.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="collection"/> == null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="collection"/> is empty.</exception>
        [ContractAnnotation("collection:null => halt")]
        public static void IsNotNullOrEmpty([NoEnumeration] ICollection collection,
                                            string paramName, string message = null,
                                            [CallerMemberName] string caller = null,
                                            [CallerFilePath] string callerSourceFile = null,
                                            [CallerLineNumber] int callerLine = -1)
        {
            // This inner call passes no caller information, so a null collection is reported with
            // this method as the caller. Its message is also passed unformatted, so a message
            // containing braces is interpreted by the formatting inside IsNotNull.
            IsNotNull(collection, paramName, message);

            // ReSharper disable once PossibleNullReferenceException
            if (collection.Count == 0)
            {
                // The message here is used as given and never run through string.Format, so braces
                // in it stay literal. With a null message, the exception text is only the caller
                // suffix.
                message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // The value 0 is stored as the ActualValue of the exception, recording the
                    // count that failed.
                    throw new ArgumentOutOfRangeException(paramName, 0, message);
                }
                catch (Exception e)
                {
                    // The collection is known to be non-null at this point, so GetType reports its
                    // runtime type.
                    s_Log.Fatal(string.Format("IsNotNullOrEmpty: Throwing ArgumentOutOfRangeException:{0}:{1} on type:{2}", paramName, message, collection.GetType()), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied stream is not null and can be read or written to.
        /// </summary>
        /// <param name="stream">       The stream that should not be null or empty. </param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="stream"/> == null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="stream"/> cannot be read or written to.</exception>
        [ContractAnnotation("stream:null => halt")]
        [StringFormatMethod("formatMessage")]
        public static void IsNotNullOrClosed(Stream stream, string paramName,
                                             [CallerMemberName] string caller = null,
                                             [CallerFilePath] string callerSourceFile = null,
                                             [CallerLineNumber] int callerLine = -1)
        {
            // Unlike most guards in this class, the stream checks throw directly and write nothing
            // to the log.
            if (stream == null)
            {
                // The parameter name appears both in the message text and as ParamName.
                throw new ArgumentNullException(paramName, string.Format("Stream: '{0}' is null. --Caller: {1} at {2} line {3}",
                                                                         paramName, caller, callerSourceFile, callerLine));
            }

            // The flag starts false so that a throwing property leaves the stream treated as
            // unusable.
            var canReadOrWrite = false;
            // This holds any exception from the property reads, to be attached as the inner
            // exception.
            Exception e = null;
            try
            {
                // Reading CanRead or CanWrite is wrapped because the check must cover streams
                // whose properties throw. A stream that has been closed reports false for both,
                // and either case ends in the same ArgumentException below.
                canReadOrWrite = stream.CanRead || stream.CanWrite;
            }
            catch (Exception ex)
            {
                e = ex;
            }

            // A stream passes only if reading its capabilities did not throw and it allows at
            // least one of reading or writing. A write-only stream passes, as does a read-only
            // one. If a property threw, that exception becomes the inner exception of the
            // ArgumentException.
            if (canReadOrWrite == false || e != null)
            {
                // The inner exception is null when the stream simply reported neither capability.
                throw new ArgumentException(string.Format("Stream: '{0}' cannot read or write. --Caller: {1} at {2} line {3}",
                                                           paramName, caller, callerSourceFile, callerLine), paramName, e);
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied value is not the default value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">        The value.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static void IsNotDefault<T>(T value,
                                           string paramName, string message = null,
                                           [CallerMemberName] string caller = null,
                                           [CallerFilePath] string callerSourceFile = null,
                                           [CallerLineNumber] int callerLine = -1)
            where T : struct
        {
            // A default message is built only when none is passed. For an int parameter named
            // "count", it reads "The value of count cannot be the default value of 0.".
            if (message == null)
            {
                message = string.Format("The value of {0} cannot be the default value of {1}.", paramName, default(T));
            }

            message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
            // Equality is delegated to AreNotEqual, so the failure surfaces as
            // ArgumentOutOfRangeException with the value as ActualValue. Because the built message
            // goes through string.Format again inside AreNotEqual, any braces in it are treated as
            // placeholders.
            AreNotEqual(value, default(T), paramName, message);
        }

        /// <summary>
        ///     Extension method to ensure the supplied Generic collection is not null or empty.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="collection">           The list that should not be null or empty. JetBrains attribute <see cref="NoEnumerationAttribute"/>.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">  Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="collection"/> == null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="collection"/> is empty.</exception>
        [ContractAnnotation("collection:null => halt")]
        [StringFormatMethod("message")]
        public static void IsNotNullOrEmpty<T>([NoEnumeration]ICollection<T> collection,
                                               string paramName, string message = null,
                                               object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                               [CallerMemberName] string caller = null,
                                               [CallerFilePath] string callerSourceFile = null,
                                               [CallerLineNumber] int callerLine = -1)
        {
            // The caller details are forwarded explicitly, so a null collection is reported
            // against the real calling member rather than against this method.
            IsNotNull(collection, paramName, message, formatArg1, formatArg2, formatArg3, caller, callerSourceFile, callerLine);

            // ReSharper disable once PossibleNullReferenceException
            if (collection.Count == 0)
            {
                // Formatting needs non-whitespace text, and only three arguments are available.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // This suffix has no leading "--" and follows the formatted text directly.
                message += string.Format("Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                // The exception is created before the try block. The rethrow still passes on this
                // same instance after logging.
                var e = new ArgumentOutOfRangeException(paramName, 0, message);
                try
                {
                    // Throwing the instance created above fills in its stack trace, which is what
                    // the log entry then records.
                    throw e;
                }
                catch (Exception ex)
                {
                    // The collection is non-null here, so GetType gives its runtime type for the
                    // log entry.
                    s_Log.Fatal(string.Format("IsNotNullOrEmpty: Throwing ArgumentOutOfRangeException:{0}:{1} on type:{2}", paramName, message, collection.GetType()), ex);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied <see cref="IReadOnlyCollection{T}"/> is not null or empty.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="collection"> The list that should not be null or empty. JetBrains attribute <see cref="NoEnumerationAttribute"/>.</param>
        /// <param name="paramName">The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">  Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="collection"/> == null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="collection"/> is empty.</exception>
        [ContractAnnotation("collection:null => halt")]
        [StringFormatMethod("message")]
        public static void IsReadOnlyNotNullOrEmpty<T>([NoEnumeration]IReadOnlyCollection<T> collection,
                                                       string paramName, string message = null,
                                                       object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                                       [CallerMemberName] string caller = null,
                                                       [CallerFilePath] string callerSourceFile = null,
                                                       [CallerLineNumber] int callerLine = -1)
        {
            // The caller details are forwarded for the same reason as in the ICollection<T>
            // overload. IReadOnlyCollection<T> needs its own method because it does not derive
            // from ICollection<T>.
            IsNotNull(collection, paramName, message, formatArg1, formatArg2, formatArg3, caller, callerSourceFile, callerLine);

            // ReSharper disable once PossibleNullReferenceException
            if (collection.Count == 0)
            {
                // Formatting needs non-whitespace text, and only three arguments are available.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // This suffix has no leading "--" and follows the formatted text directly.
                message += string.Format("Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                var e = new ArgumentOutOfRangeException(paramName, 0, message);
                try
                {
                    throw e;
                }
                catch (Exception ex)
                {
                    // As in the other collection guard, the runtime type of the collection is
                    // logged.
                    s_Log.Fatal(string.Format("IsReadOnlyNotNullOrEmpty: Throwing ArgumentOutOfRangeException:{0}:{1} on type:{2}", paramName, message, collection.GetType()), ex);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Guards the expected value with a <see cref="System.ArgumentOutOfRangeException"/> when value does not equal expected.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">        The value.</param>
        /// <param name="expected">     The expected value.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">When <paramref name="value"/> does not equal <paramref name="expected"/>.</exception>
        [StringFormatMethod("message")]
        public static void AreEqual<T>(T value, T expected,
                                       string paramName, string message = null,
                                       object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                       [CallerMemberName] string caller = null,
                                       [CallerFilePath] string callerSourceFile = null,
                                       [CallerLineNumber] int callerLine = -1)
        {
            // object.Equals boxes both values and returns true when both are null. Otherwise it
            // defers to the first value's Equals override, so a type with an overridden Equals
            // follows its own rules here rather than reference identity.
            if (object.Equals(value, expected) == false)
            {
                // Formatting needs non-whitespace text, and only three arguments are available.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // The actual and expected values are rendered with their ToString. For value 3 and
                // expected 4, the prefix is "(a:3 != e:4) -- ".
                var valueExpectedMessage = string.Format("(a:{0} != e:{1}) -- ", value, expected);
                message = valueExpectedMessage + message
                          + string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                // The value is stored as ActualValue, so handlers can read it from the exception
                // without parsing the message.
                var e = new ArgumentOutOfRangeException(paramName, value, valueExpectedMessage + message);
                try
                {
                    throw e;
                }
                catch (Exception ex)
                {
                    // The value and expected value are logged separately, in addition to the
                    // message.
                    s_Log.Fatal(string.Format("AreEqual: Throwing ArgumentOutOfRangeException:{0}!={1}:{2}:{3} on type:{4}",
                                               value, expected, paramName, message, typeof (T)), ex);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Guards the expected value with a <see cref="System.ArgumentOutOfRangeException"/> when value does not equal expected.
        ///     Same as <see cref="AreEqual{T}(T,T,string,string,object,object,object,string,string,int)"/> 
        ///     but with a tolerance factor since doubles are not exact.
        /// </summary>
        /// <param name="value">        The value.</param>
        /// <param name="expected">     The expected value.</param>
        /// <param name="tolerance">    Epsilon.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">When <paramref name="value"/> does not equal <paramref name="expected"/> with tolerance factor.</exception>
        [StringFormatMethod("message")]
        public static void AreEqual(double value, double expected, double tolerance,
                                    string paramName, string message = null,
                                    object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                    [CallerMemberName] string caller = null,
                                    [CallerFilePath] string callerSourceFile = null,
                                    [CallerLineNumber] int callerLine = -1)
        {
            // The difference may equal the tolerance and still pass, because only a strictly
            // greater difference fails. Floating-point subtraction matters here: for value 1.0,
            // expected 1.1 and tolerance 0.1, Math.Abs gives 0.10000000000000009, which exceeds
            // 0.1 and throws. If either operand is NaN, the comparison is false, so the guard does
            // not throw.
            if (Math.Abs(value - expected) > tolerance)
            {
                // Formatting needs non-whitespace text, and only three arguments are available.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // The same prefix shape is used as in the generic AreEqual. For value 1.0 and
                // expected 1.1, the values are printed in the current culture's number format.
                var valueExpectedMessage = string.Format("(a:{0} != e:{1}) -- ", value, expected);
                message = valueExpectedMessage + message
                          + string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                // The value is attached as ActualValue, just as in the generic AreEqual.
                var e = new ArgumentOutOfRangeException(paramName, value, valueExpectedMessage + message);
                try
                {
                    throw e;
                }
                catch (Exception ex)
                {
                    // The tolerance is included in the log entry so that the failed comparison can
                    // be reproduced from it.
                    s_Log.Fatal(string.Format("AreEqual: Throwing ArgumentOutOfRangeException:{0}!={1} (tolerance {2}):{3}:{4}",
                                               value, expected, tolerance, paramName, message), ex);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Guards the expected value with a <see cref="System.ArgumentOutOfRangeException"/> when value equals expected.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">        The value.</param>
        /// <param name="expected">     The expected value.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">When value equals expected.</exception>
        public static void AreNotEqual<T>(T value, T expected,
                                          string paramName, string message = null,
                                          object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                          [CallerMemberName] string caller = null,
                                          [CallerFilePath] string callerSourceFile = null,
                                          [CallerLineNumber] int callerLine = -1)
        {
            // The same object.Equals rule applies as in AreEqual. Two nulls count as equal, so a
            // null value with a null expected throws.
            if (object.Equals(value, expected))
            {
                // Formatting needs non-whitespace text, and only three arguments are available.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // The suffix is appended even when no message was given.
                message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // The rejected value is stored as ActualValue. Here, that is the value that
                    // matched the forbidden one.
                    throw new ArgumentOutOfRangeException(paramName, value, message);
                }
                catch (Exception e)
                {
                    // The value, the forbidden value, the parameter, the message and T are logged
                    // together.
                    s_Log.Fatal(string.Format("AreEqual: Throwing ArgumentOutOfRangeException:{0}!={1}:{2}:{3} on type:{4}",
                                                       value, expected, paramName, message, typeof (T)), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Ensure the string is not null or whitespace.
        /// </summary>
        /// <param name="value">        The string.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="System.ArgumentNullException">When <paramref name="value"/> is null or whitespace.</exception>
        [ContractAnnotation("value:null => halt")]
        [StringFormatMethod("message")]
        public static void IsNotNullOrWhiteSpace(this string value,
                                                 [CallerArgumentExpression(nameof(value))] string paramName = null, string message = null,
                                                 object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                                 [CallerMemberName] string caller = null,
                                                 [CallerFilePath] string callerSourceFile = null,
                                                 [CallerLineNumber] int callerLine = -1)
        {
            // This method shares the null-or-whitespace test with GetNonEmptyValueOrThrow but
            // throws ArgumentNullException instead. Callers catching by exception type must pick
            // the matching guard.
            if (string.IsNullOrWhiteSpace(value))
            {
                // A message containing only whitespace is replaced by the default text below.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }
                else
                {
                    // A default text naming the parameter is supplied only in this guard.
                    // Elsewhere, a missing message leaves just the caller suffix.
                    message = "The parameter '" + paramName + "' is null or whitespace.";
                }

                // The suffix follows either the formatted text or the default text.
                message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // A whitespace string is also reported as ArgumentNullException.
                    throw new ArgumentNullException(paramName, message);
                }
                catch (Exception e)
                {
                    // The type recorded in the log entry is fixed to string.
                    s_Log.Fatal("IsNotNullOrWhiteSpace: Throwing ArgumentNullException:" + paramName + ":" + message + " on type:string", e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method to ensure the value supplied is an ASCII string.
        /// </summary>
        /// <param name="value">        The string to check. A null value is accepted.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentOutOfRangeException">When the <paramref name="value"/> has one or more non ASCII characters.</exception>
        public static void IsASCII(string value, string paramName,
                                   [CallerMemberName] string caller = null,
                                   [CallerFilePath] string callerSourceFile = null,
                                   [CallerLineNumber] int callerLine = -1)
        {
            // Null passes on purpose, because this method checks only content. A caller that also
            // needs a value must call a null or empty guard as well.
            if (value == null)
            {
                // Do not throw an exception for a null string. The caller may need to call IsNotNullOrEmpty
                return;
            }

            // Characters are checked in order, and the first one that fails ends the loop with an
            // exception. An empty string passes, since the loop never runs.
            foreach (var c in value)
            {
                if (c.IsASCII() == false)
                {
                    // The whole offending string is placed in ActualValue and in the message. This
                    // exception is thrown without being logged.
                    throw new ArgumentOutOfRangeException(paramName, value, string.Format("The supplied value:'{0}' contains non-ASCII characters. -- Caller: {1} at {2} line {3}",
                                                                                          value, caller, callerSourceFile, callerLine));
                }
            }
        }

        /// <summary>
        ///     Guards the expectation that the condition is true. If not, throw an exception.
        /// </summary>
        /// <param name="condition">    The condition.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="System.InvalidOperationException">When <paramref name="condition"/> is false.</exception>
        [ContractAnnotation("condition:false => halt")]
        [StringFormatMethod("message")]
        public static void IsTrue(this bool condition, string message = null,
                                  object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                  [CallerMemberName] string caller = null,
                                  [CallerFilePath] string callerSourceFile = null,
                                  [CallerLineNumber] int callerLine = -1)
        {
            // The condition is checked only once it is already computed, so any cost of building
            // it is paid even when it holds. Failure is reported as InvalidOperationException,
            // which marks a state error rather than a bad argument.
            if (condition == false)
            {
                // Formatting is skipped for null or whitespace messages, so the exception text is
                // then the caller suffix alone, or whitespace followed by it.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // The suffix is appended even when no message was given.
                message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                try
                {
                    // The caller suffix is always present, because it was appended even to a null
                    // message.
                    throw new InvalidOperationException(message);
                }
                catch (Exception e)
                {
                    // The condition is always false at this point, so it appears as False in the
                    // log entry.
                    s_Log.Fatal(string.Format("IsTrue(bool condition={0}, string message={1}) throwing invalid operation exception.",
                                              condition, message), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Guards the expectation that the condition is false. If not, throw an exception.
        /// </summary>
        /// <param name="condition">    The condition.</param>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="System.InvalidOperationException">When <paramref name="condition"/> is true.</exception>
        [ContractAnnotation("condition:true => halt")]
        [StringFormatMethod("message")]
        public static void IsFalse(this bool condition, string message = null,
                                   object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                   [CallerMemberName] string caller = null,
                                   [CallerFilePath] string callerSourceFile = null,
                                   [CallerLineNumber] int callerLine = -1)
        {
            // This is the mirror of IsTrue and also throws InvalidOperationException.
            if (condition)
            {
                // Formatting needs non-whitespace text, and only three arguments are available.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                // The suffix is appended even when no message was given.
                message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

                try
                {
                    // The exception text follows the same rules as IsTrue.
                    throw new InvalidOperationException(message);
                }
                catch (Exception e)
                {
                    // The condition is always true at this point, so it appears as True in the log
                    // entry.
                    s_Log.Fatal(string.Format("IsFalse(bool condition={0}, string message={1}) throwing invalid operation exception.",
                                              condition, message), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Ensures the supplied <see cref="IBrateRelDisposable"/> <paramref name="disposable"/> is not disposed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="disposable"></param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ObjectDisposedException">When object is already disposed.</exception>
        [ContractAnnotation("disposable:null => halt")]
        public static void IsNotDisposed<T>(this T disposable,
                                            [CallerMemberName] string caller = null,
                                            [CallerFilePath] string callerSourceFile = null,
                                            [CallerLineNumber] int callerLine = -1)
            where T : class, IBrateRelDisposable
        {
            // A null object is rejected with the fixed name "disposable" before IsDisposed is
            // read. Without this check, reading IsDisposed would throw NullReferenceException.
            IsNotNull(disposable, "disposable");

            // ReSharper disable once PossibleNullReferenceException
            if (disposable.IsDisposed)
            {
                // The disposed case throws ObjectDisposedException directly, without a log entry.
                // The object's runtime type name becomes the ObjectName of the exception.
                throw new ObjectDisposedException(disposable.GetType().ToString(),
                                                  "The object has already been disposed." +
                                                  string.Format(" --Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine));
            }
        }

        /// <summary>
        ///     Ensures the supplied <see cref="IReadOnlyObject"/> <paramref name="readOnlyObj"/> is not read only.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="readOnlyObj"></param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="NotSupportedException">When object is read only.</exception>
        [ContractAnnotation("readOnlyObj:null => halt")]
        public static void IsNotReadOnly<T>(T readOnlyObj,
                                            [CallerMemberName] string caller = null,
                                            [CallerFilePath] string callerSourceFile = null,
                                            [CallerLineNumber] int callerLine = -1)
            where T : class, IReadOnlyObject
        {
            // A null object is rejected first with the fixed name "readOnlyObj", so that reading
            // IsReadOnly below cannot dereference null.
            IsNotNull(readOnlyObj, "readOnlyObj");

            // ReSharper disable once PossibleNullReferenceException
            if (readOnlyObj.IsReadOnly)
            {
                try
                {
                    // A read-only object yields NotSupportedException, which callers should catch
                    // rather than InvalidOperationException. The message names the runtime type,
                    // while the log entry below names the static type T.
                    throw new NotSupportedException(string.Format("The {0} is in a read-only state. --Caller: {1} at {2} line {3}",
                                                    readOnlyObj.GetType(), caller, callerSourceFile, callerLine));
                }
                catch (Exception e)
                {
                    // Only the static type T is logged here, while the exception message carries
                    // the runtime type.
                    s_Log.Fatal(string.Format("Object of type {0} is read only. Throwing not supported exception.",
                                              typeof (T)), e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method to ensure the supplied double is not Infinity or NotANumber.
        /// </summary>
        /// <param name="value">        The double to test.</param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="formatMessage">Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg4">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg5">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg6">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="value"/> is infinity or NaN.</exception>
        [StringFormatMethod("formatMessage")]
        public static void IsNotInfinityOrNaN(double value,
                                              string paramName, string formatMessage = null,
                                              object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                              object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                                              [CallerMemberName] string caller = null,
                                              [CallerFilePath] string callerSourceFile = null,
                                              [CallerLineNumber] int callerLine = -1)
        {
            // IsInfinityOrNaN is an extension method on double. Positive and negative infinity and
            // NaN are the cases this guard is documented to reject.
            if (value.IsInfinityOrNaN())
            {
                // The message is formatted only when it is non-null, with up to six arguments.
                if (formatMessage != null)
                {
                    // Format the passed in message
                    formatMessage = string.Format(formatMessage, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
                }

                // The suffix is appended even when no message was given.
                formatMessage += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);
                try
                {
                    // This two-argument constructor takes paramName and message, so the exception
                    // carries no ActualValue.
                    throw new ArgumentOutOfRangeException(paramName, formatMessage);
                }
                catch (Exception e)
                {
                    // The log entry is fatal and precedes the rethrow.
                    s_Log.Fatal("IsNotNull: Throwing ArgumentOutOfRangeException:" + paramName + ":" + formatMessage + ".", e);
                    throw;
                }
            }
        }

        /// <summary>
        ///     Extension method to set a failure to the Guard class.
        /// </summary>
        /// <param name="message">      Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/> and the message for InvalidOperationException.</param>
        /// <param name="formatArg1">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg2">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="formatArg3">   Parameter for string.Format() used in <see cref="StringFormatMethodAttribute"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        /// <exception cref="InvalidOperationException">Always.</exception>
        [StringFormatMethod("message")]
        public static void Fail(string message = null,
                                object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                [CallerMemberName] string caller = null,
                                [CallerFilePath] string callerSourceFile = null,
                                [CallerLineNumber] int callerLine = -1)
        {
            // Fail always throws. The message is formatted only when it has non-whitespace text,
            // and the caller suffix is always appended.
            if (string.IsNullOrWhiteSpace(message) == false)
            {
                // Format the passed in message
                message = string.Format(message, formatArg1, formatArg2, formatArg3);
            }

            // The suffix is appended even when no message was given.
            message += string.Format("--Caller: {0} at {1} line {2}", caller, callerSourceFile, callerLine);

            try
            {
                // This line is always reached, so Fail never returns normally.
                throw new InvalidOperationException(message);
            }
            catch (Exception e)
            {
                // The log text for Fail is written in the same shape as the IsTrue log entry, with
                // condition shown as false.
                s_Log.Fatal(string.Format("IsTrue(bool condition={0}, string message={1}) throwing invalid operation exception.",
                                          false, message), e);
                throw;
            }
        }

        /// <summary>
        ///     Guards the supplied value is greater than the supplied minimum value with an <see cref="ArgumentOutOfRangeException" />.
        /// </summary>
        /// <typeparam name="T">The type of the value predicate.</typeparam>
        /// <param name="value"><inheritdoc cref="Condition.StdInclude.Value{T}"/></param>
        /// <param name="minValue"><inheritdoc cref="Condition.StdInclude.MinimumValue{T}"/></param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="message">      Optional. The text message describing the reason for the guard assertion.</param>
        /// <param name="formatArg1">Optional. The format argument to the <see cref="message"/>.</param>
        /// <param name="formatArg2">Optional. The format argument to the <see cref="message"/>.</param>
        /// <param name="formatArg3">Optional. The format argument to the <see cref="message"/>.</param>
        /// <param name="formatArg4">Optional. The format argument to the <see cref="message"/>.</param>
        /// <param name="formatArg5">Optional. The format argument to the <see cref="message"/>.</param>
        /// <param name="formatArg6">Optional. The format argument to the <see cref="message"/>.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        [StringFormatMethod("message")]
        public static void IsGreaterThan<T>(this T value, T minValue,
                                            [CallerArgumentExpression(nameof(value))] string paramName = null, string message = null,
                                            object formatArg1 = null, object formatArg2 = null, object formatArg3 = null,
                                            object formatArg4 = null, object formatArg5 = null, object formatArg6 = null,
                                            [CallerMemberName] string caller = null,
                                            [CallerFilePath] string callerSourceFile = null,
                                            [CallerLineNumber] int callerLine = -1)
            where T : IComparable<T>
        {
            // The call is made on value, so for a reference type T the value must not be null or
            // this line throws NullReferenceException instead of the guard's exception. Equality
            // fails this check: with minValue 5, a value of 5 throws and 6 passes.
            if (value.CompareTo(minValue) <= 0)
            {
                // All six arguments, formatArg1 to formatArg6, reach string.Format here, so
                // placeholders {0} to {5} in the message are filled in.
                if (string.IsNullOrWhiteSpace(message) == false)
                {
                    // Format the passed in message
                    message = string.Format(message, formatArg1, formatArg2, formatArg3, formatArg4, formatArg5, formatArg6);
                }

                // The fixed sentence is appended straight after the caller's formatted text, with
                // no separator between them. When no message is given, the result is only the
                // fixed sentence. For example, paramName "count", minValue 0 and value 0 give "The
                // value of count must be greater than 0 but was 0. --Caller: ...".
                message += string.Format("The value of {0} must be greater than {1} but was {2}. --Caller: {3} at {4} line {5}",
                                          paramName, minValue, value, caller, callerSourceFile, callerLine);
                try
                {
                    // The message already contains the parameter name, and the exception text adds
                    // it again through paramName.
                    throw new ArgumentOutOfRangeException(paramName, message);
                }
                catch (Exception e)
                {
                    // Only the built message is logged, without the type of T.
                    s_Log.Fatal("Throwing argument out of range exception: " + message, e);
                    // The bare rethrow keeps the original stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        ///     Guards the supplied value is greater than or equal to the supplied minimum value with an <see cref="ArgumentOutOfRangeException" />.
        /// </summary>
        /// <typeparam name="T">The type of the value predicate.</typeparam>
        /// <param name="value"><inheritdoc cref="Condition.StdInclude.Value{T}"/></param>
        /// <param name="minValue"><inheritdoc cref="Condition.StdInclude.MinimumValue{T}"/></param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        public static void IsGreaterThanOrEqualTo<T>(T value, T minValue,
                                                     [CallerArgumentExpression(nameof(value))] string paramName = null,
                                                     [CallerMemberName] string caller = null,
                                                     [CallerFilePath] string callerSourceFile = null,
                                                     [CallerLineNumber] int callerLine = -1)
            where T : IComparable<T>
        {
            // Equality passes this check: with minValue 5, a value of 5 passes and 4 throws. As
            // with IsGreaterThan, a null reference value makes the CompareTo call itself throw.
            if (value.CompareTo(minValue) < 0)
            {
                // This message fully replaces any caller text, because this overload accepts no
                // message parameter.
                var message = string.Format("The value of {0} must be greater than or equal to {1} but was {2}. --Caller: {3} at {4} line {5}",
                                             paramName, minValue, value, caller, callerSourceFile, callerLine);
                try
                {
                    // The two-argument constructor is used, so no ActualValue is attached to the
                    // exception.
                    throw new ArgumentOutOfRangeException(paramName, message);
                }
                catch (Exception e)
                {
                    s_Log.Fatal("Throwing argument out of range exception: " + message, e);
                    // The same exception is rethrown after logging.
                    throw;
                }
            }
        }

        /// <summary>
        ///     Guards the <see cref="value"/> is within the <see cref="minValue"/> and <see cref="maxValue"/> inclusively.
        /// </summary>
        /// <typeparam name="T">The type of the value predicate.</typeparam>
        /// <param name="value"><inheritdoc cref="Condition.StdInclude.Value{T}"/></param>
        /// <param name="minValue"><inheritdoc cref="Condition.StdInclude.MinimumValue{T}"/></param>
        /// <param name="maxValue"><inheritdoc cref="Condition.StdInclude.MaximumValue{T}"/></param>
        /// <param name="paramName">    The name of the parameter that is coming in. This is used in the thrown exception.</param>
        /// <param name="caller">       The name of the function or method that called this method. This is automatically filled in by the complier.</param>
        /// <param name="callerSourceFile">The source code file path of the calling method. This is automatically filled in by the complier.</param>
        /// <param name="callerLine">   The line number of the calling method in the source code file. This is automatically filled in by the complier.</param>
        public static void IsWithinInclusiveRange<T>(T value, T minValue, T maxValue,
                                             [CallerArgumentExpression(nameof(value))] string paramName = null,
                                             [CallerMemberName] string caller = null,
                                             [CallerFilePath] string callerSourceFile = null,
                                             [CallerLineNumber] int callerLine = -1)
            where T : IComparable<T>
        {
            // The bounds are checked before the value so that an inverted range (for example
            // minValue 10, maxValue 1) is reported against minValue as the caller's mistake.
            // Otherwise every value would fail and the failure would be blamed on paramName.
            if (minValue.CompareTo(maxValue) > 0)
            {
                // The built message goes into both the exception and the log entry, so the two
                // always match.
                var message = string.Format("The 'minValue':{0} parameter must be less than or equal to the 'maxValue':{1} parameter. --Caller: {2} at {3} line {4}",
                                             minValue, maxValue, caller, callerSourceFile, callerLine);
                try
                {
                    // nameof(minValue) keeps the reported name tied to this parameter if it is
                    // ever renamed.
                    throw new ArgumentOutOfRangeException(nameof(minValue), message);
                }
                catch (Exception e)
                {
                    // This is logged at fatal level with the same text as the exception, before
                    // the rethrow.
                    s_Log.Fatal(message, e);
                    // The same exception is rethrown after logging.
                    throw;
                }
            }

            // Both bounds are inclusive. With minValue 1 and maxValue 10, the values 1 and 10
            // pass, while 0 and 11 throw. When minValue equals maxValue, only that exact value
            // passes.
            if (value.CompareTo(minValue) < 0 || value.CompareTo(maxValue) > 0)
            {
                // The message shows both bounds. For paramName "n", a value of 11 and the range 1
                // to 10, it reads "The value of n must be >= 1 and <= 10 but was 11.", followed by
                // the caller suffix.
                var message = string.Format("The value of {0} must be >= {1} and <= {2} but was {3}. --Caller: {4} at {5} line {6} ",
                                            paramName, minValue, maxValue, value, caller, callerSourceFile, callerLine);
                try
                {
                    // The parameter name from the caller is used here, not the name of minValue.
                    throw new ArgumentOutOfRangeException(paramName, message);
                }
                catch (Exception e)
                {
                    // The logged message includes both bounds and the rejected value.
                    s_Log.Fatal(message, e);
                    // The same exception is rethrown after logging.
                    throw;
                }
            }
        }
    }
}
