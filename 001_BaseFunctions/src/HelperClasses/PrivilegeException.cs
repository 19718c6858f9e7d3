/*
 * Declares an exception type that carries only an optional message and adds no data of its own.
 */
using System;
using System.Security;
using System.Management;
using System.Security.Principal;

namespace HelperClasses
{
	#region Exception
	public class PrivilegeException : Exception
	{
		public PrivilegeException()
		{
		}
		public PrivilegeException(string message) : base(message)
		{
		}
	}
	#endregion
}
