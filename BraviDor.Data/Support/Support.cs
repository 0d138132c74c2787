using System;
using System.Linq.Expressions;
using IOPath = System.IO.Path;

namespace BraviDor.Data.Validation
{
	/// <summary>
	/// The outcome of a validation; invalid unless made with isValid true.
	/// </summary>
	public class ValidationResult
	{
		public bool IsValid { get; }

		public string PropertyName { get; set; }

		public string ValidationMessage { get; set; }

		public ValidationResult()
		{
		}

		public ValidationResult(bool isValid)
		{
			IsValid = isValid;
		}

		public ValidationResult(string validationMessage, string propertyName)
		{
			ValidationMessage = validationMessage;
			PropertyName = propertyName;
		}
	}

	public static class ValidationRules
	{
		/// <summary>
		/// A path is valid when it is not empty, holds no invalid path characters and is rooted.
		/// </summary>
		public static ValidationResult ValidatePath(string path)
		{
			if (string.IsNullOrWhiteSpace(path)) return new ValidationResult("The path cannot be empty", null);
			if (path.IndexOfAny(IOPath.GetInvalidPathChars()) >= 0) return new ValidationResult("The path contains invalid characters", null);
			if (!IOPath.IsPathRooted(path)) return new ValidationResult("The path must be absolute", null);
			return new ValidationResult(true);
		}
	}
}

namespace BraviDor.Data.System
{
	public static class ObjectUtils
	{
		/// <summary>
		/// The name of the property in an expression such as () => Name.
		/// </summary>
		public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression) => ((MemberExpression)propertyExpression.Body).Member.Name;
	}
}

namespace BraviDor.Data.Threading
{
	/// <summary>
	/// How far a long task is: CurrentCount of TotalCount, with a message.
	/// </summary>
	public class ProgressInfo
	{
		public long CurrentCount { get; set; }

		public long TotalCount { get; set; }

		public string Message { get; set; }

		public bool IsDone { get; set; }
	}

	/// <summary>
	/// Reports the progress of a long task to a handler.
	/// </summary>
	public class AMProgress
	{
		private readonly Action<ProgressInfo> handler;

		public long CurrentCount { get; set; }

		public long TotalCount { get; set; }

		public AMProgress(Action<ProgressInfo> handler)
		{
			this.handler = handler;
		}

		public void Report(string message = null, bool isDone = false)
		{
			handler?.Invoke(new ProgressInfo { CurrentCount = CurrentCount, TotalCount = TotalCount, Message = message, IsDone = isDone });
		}
	}
}
