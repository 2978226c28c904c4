/*
 * Window manager contract adding a title, project parameters and a Show method that takes a
 * boolean callback.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.FrameworkToolkit.Wpf.Services.Contracts
{
	public interface IParametersPromptManager : IWindowManager
	{
		string Title { get; set; }
		IProjectParameter[] Parameters { get; set; }
		bool Show(Action<bool> resultAction);
	}
}
