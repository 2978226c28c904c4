/*
 * Contract for closing a managed window and tracking whether it is open.
 */
using System;

namespace DALLETRA.FrameworkToolkit.Wpf.Services.Contracts
{
	public interface IWindowManager
	{
		void Close();
		bool IsOpen { get; }
		event EventHandler IsOpenChanged;
	}
}
