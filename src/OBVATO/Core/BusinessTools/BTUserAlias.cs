using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
	/// <summary>
	/// This class defines a set of task on actor.
	/// </summary>
	public static class BTUserAlias
	{
		/// <summary>
		/// This function return true if a user account name is allready exist.
		/// </summary>
		/// <param name="userName">defines the user name to search.</param>
		/// <param name="userLoginId">defines the user login id.</param>
		/// <param name="context">defines the execution context</param>
		/// <returns>true if user exist, false otherwise.</returns>
		public static bool Exists(string userName, int userLoginId, Context context)
		{
			// Both checks run before any lookup, so a null context or a blank name fails here
			// rather than inside the data layer.
			Preconditions.Create()
				.Requires(context != null, "context is not defined!")
				.Requires(!string.IsNullOrWhiteSpace(userName), "userName is not defined")
				.Check();

			return new UserAlias(context) { UserName = userName, UserLoginId = userLoginId }.Exists();
		}

		/// <summary>
		/// This function search <see cref="UserAlias"/> from the given userName.
		/// </summary>
		/// <param name="userName">defines the user name to search.</param>
		/// <param name="context">defines the execution context</param>
		/// <returns><see cref="UserAlias"/> item.</returns>
		public static UserAlias FindByUserName(string userName, Context context)
		{
			Preconditions.Create()
				.Requires(context != null, "context is not defined!")
				.Requires(!string.IsNullOrWhiteSpace(userName), "userName is not defined")
				.Check();

			var userAlias = new UserAlias(context);
			// The name is lowered before matching, so a caller can pass any casing and still match
			// a stored lowercase alias.
			var status = userAlias.Load(new Criterion(CoreLoginEntity.UserAlias, UserAliasAttributes.UserName, userName.ToLowerInvariant(), Criterion.Operators.Equal));
			// Any status other than success, including no match, yields null instead of a partly
			// loaded alias.
			return status == Status.Success ? userAlias : null;
		}
	}
}
