/*
 * Carries the outcome of an authorization attempt: a success flag, the validated user's id and a
 * bearer token, built through two factory methods that either fill these values or leave them
 * null.
 */
using System;
namespace Bravinex.Communicator.Shared.Models.DTO
{
	public class AuthorizationResultDTO
	{
		public AuthorizationResultDTO (bool isSuccess, Guid? validatedUserId = null, string bearerToken = null)
		{
			this.IsSuccess = isSuccess;
			this.ValidatedUserId = validatedUserId;
			this.BearerToken = bearerToken;
		}
		public static AuthorizationResultDTO Success(Guid validatedUserId, string bearerToken)
		{
			return new AuthorizationResultDTO (true, validatedUserId, bearerToken);
		}

		/// <summary>
		/// Leaves ValidatedUserId and BearerToken null, so only IsSuccess tells the outcome.
		/// </summary>
		public static AuthorizationResultDTO Failed()
		{
			return new AuthorizationResultDTO (false);
		}

		public bool IsSuccess
		{
			get;
			private set;
		}
		public Guid? ValidatedUserId 
		{
			get;
			private set;
		}
		public string BearerToken
		{
			get;
			set;
		}
	}
}
