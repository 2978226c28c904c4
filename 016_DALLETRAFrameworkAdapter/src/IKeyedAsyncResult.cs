/*
 * Pairs an IAsyncResult with an integer Id for COM clients through a dual interface.
 */
using System;
using System.Runtime.InteropServices;

namespace DALLETRA.FrameworkAdapter
{
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("BC11DDBB-AB20-4DDC-8DAB-CCD7B040610C")]
	public interface IKeyedAsyncResult
	{
		IAsyncResult Result { get; }

		int Id { get; }
	}
}
