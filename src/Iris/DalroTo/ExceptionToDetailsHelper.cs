/*
 * Builds a plain-text report of an exception and its chain of inner exceptions, optionally headed
 * by a caller-formatted line. Each public extension overload creates a StringBuilder, writes the
 * heading and a blank line when given, then hands off to a private recursive writer at level 0.
 * Each level writes the type name, then either just the message or the full ToString text plus
 * extra SqlException fields. It then recurses into InnerException with two more spaces of
 * indentation.
 */
using System;
using System.Text;
using System.Data.SqlClient;

namespace Iris.DalroTo
{
    public static class ExceptionToDetailsHelper
    {
        public static string ExceptionToDetailsString(this Exception ex, string format, params object[] args)
        {
            var sb = new StringBuilder();
            // The heading goes through AppendFormat even when args is empty, so literal braces in
            // it must be written as {{ and }}.
            sb.AppendFormat(format, args);
            sb.AppendLine().AppendLine();

            ExceptionToDetailsString(sb, ex, 0, false);

            return sb.ToString();
        }

        public static string ExceptionToDetailsString(this Exception ex)
        {
            var sb = new StringBuilder();
            ExceptionToDetailsString(sb, ex, 0, false);

            return sb.ToString();
        }

        public static string ExceptionToDetailsString(this Exception ex, bool useMsgOnly, string format, params object[] args)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(format, args);
            sb.AppendLine().AppendLine();

            ExceptionToDetailsString(sb, ex, 0, useMsgOnly);

            return sb.ToString();
        }

        public static string ExceptionToDetailsString(this Exception ex, bool useMsgOnly)
        {
            var sb = new StringBuilder();
            ExceptionToDetailsString(sb, ex, 0, useMsgOnly);

            return sb.ToString();
        }

        /// <summary>
        /// The spacer is level*2 spaces, e.g. level 2 gives four spaces; the "Inner Exception"
        /// header line itself is never indented.
        /// </summary>
        private static void ExceptionToDetailsString(StringBuilder sb, Exception ex, int level, bool useMsgOnly)
        {
            var spacer = new string(' ', level * 2);
            if (level != 0)
            {
                sb.AppendFormat("Inner Exception [Level {0}]", level);
                sb.AppendLine();
            }
            sb.AppendFormat("{0}Exception: {1}", spacer, ex.GetType().ToString());
            sb.AppendLine().AppendLine();

            if (useMsgOnly)
            {
                // Only the first line of a multi-line message gets the spacer.
                sb.AppendFormat("{0}{1}", spacer, ex.Message);
            }
            else
            {
                AddBespokeExceptionDetails(sb, spacer, ex);
            }
            sb.AppendLine().AppendLine();

            if (ex.InnerException != null)
            {
                // ++level increments before the call, so the inner exception is written at the
                // next level.
                ExceptionToDetailsString(sb, ex.InnerException, ++level, useMsgOnly);
            }
        }

        private static void AddBespokeExceptionDetails(StringBuilder sb, string spacer, Exception ex)
        {

            // Exception.ToString already includes inner exceptions' text, and the caller's
            // recursion then adds them again as separate sections.
            sb.AppendFormat("{0}{1}", spacer, ex);

            if (ex is SqlException)
            {
                AddSqlExceptionDetails(sb, ex as SqlException);
            }
        }

        /// <summary>
        /// This section is not indented by the spacer at any level.
        /// </summary>
        private static void AddSqlExceptionDetails(StringBuilder sb, SqlException ex)
        {
            sb.AppendLine()
                .AppendLine("Additional SqlException details")
                .AppendLine()
                .AppendFormat("ErrorCode: {0} (0x{0:X8}) ", ex.Number)
                ;
            // A zero LineNumber and an empty Procedure or Server are omitted from the line.
            if (ex.LineNumber != 0)    sb.AppendFormat("| LineNumber: {0}  ", ex.LineNumber);
            if (!string.IsNullOrEmpty(ex.Procedure)) sb.AppendFormat("| Proc: {0} ", ex.Procedure);
            if (!string.IsNullOrEmpty(ex.Server)) sb.AppendFormat("| Server: {0} ", ex.Server);
            // No space precedes the Class separator, so output reads like "| State: 1| Class
            // (severity): 14".
            sb.AppendFormat("| State: {0}", ex.State);
            sb.AppendFormat("| Class (severity): {0}", ex.Class);
            sb.AppendLine();

            if (ex.Errors.Count > 0)
            {
                sb.AppendLine("     SqlErrors Collection");
            }
            // Each SqlError gets the summary line's fields, without the error number, prefixed by
            // its index.
            for (int i = 0; i < ex.Errors.Count; i++)
            {
                SqlError sqlError = ex.Errors[i];
                sb.AppendFormat("     Index #{0} ", i);
                if (sqlError.LineNumber != 0) sb.AppendFormat("| LineNumber: {0}  ", sqlError.LineNumber);
                if (!string.IsNullOrEmpty(sqlError.Procedure)) sb.AppendFormat("| Proc: {0} ", sqlError.Procedure);
                if (!string.IsNullOrEmpty(sqlError.Server)) sb.AppendFormat("| Server: {0} ", sqlError.Server);
                sb.AppendFormat("| State: {0}", sqlError.State);
                sb.AppendFormat("| Class (severity): {0}", sqlError.Class);
                sb.AppendLine();
            }
            sb.AppendLine();
        }
    }
}
