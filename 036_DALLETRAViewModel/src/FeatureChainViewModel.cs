/*
 * Turns a FeatureChain into a flat list for display in which link view models alternate with
 * connection view models joining neighbouring links. Links is built lazily on first read, and
 * building it also fills UnderlyingObjects with the features followed by the created connections.
 * Discarding the view model discards those list items that are IDiscardable, but only if Links was
 * ever built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel
{
	public sealed class FeatureChainViewModel : ViewModelBase
	{
		#region Instantiation

		internal FeatureChainViewModel(
			Action<object[]> action,
			FeatureChain featureChain
			)
		{
			m_action = action;
			m_featureChain = featureChain;
		}

		#endregion

		#region ViewModelBase

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			// If Links was never read, nothing was created, so there is nothing to discard.
			if(m_links != null)
			{
				m_links
					.OfType<IDiscardable>()
					.ToList()
					.ForEach(
					d => d.Discard()
					);
			}
		}

		#endregion

		#region Properties

		public object[] Links
		{
			get
			{
				if(m_links == null)
				{
					m_links = CreateLinks();
				}

				return m_links;
			}
		}

		#endregion

		#region Private Stuff

		/// <summary>
		/// For 3 links the result is [vm0, conn(0,1), vm1, conn(1,2), vm2], 2n−1 = 5 items, and
		/// UnderlyingObjects is [f0, f1, f2, c01, c12].
		/// </summary>
		private object[] CreateLinks()
		{
			FeatureChainLink[] links = m_featureChain.Links;
			FeatureChainLinkViewModel[] viewModels = CreateChainLinkViewModels(links);
			List<object> underlyingObjects = new List<object>(GetUnderlyingObjects(viewModels));

			int linksCount = links.Length;

			// With no links, the method returns before UnderlyingObjects is assigned.
			if(linksCount == 0)
			{
				return new object[] { };
			}

			int last = linksCount - 1;
			List<object> result = new List<object>(2 * linksCount + 1);

			for(int i = 0; i < last; ++i)
			{
				result.Add(viewModels[i]);

				// Create connection.
				Connection c
					= Connection.Create(
						links[i].Socket,
						links[i + 1].Plug
						);
				underlyingObjects.Add(c);
				result.Add(new FeatureChainConnectionViewModel(m_action, c));
			}

			result.Add(viewModels[last]);

			UnderlyingObjects = underlyingObjects.ToArray();

			return result.ToArray();
		}

		private object[] GetUnderlyingObjects(FeatureChainLinkViewModel[] viewModels)
		{
			return viewModels
				.Select(vm => vm.Feature)
				.ToArray();
		}

		/// <summary>
		/// Set only as a side effect of building Links, so it stays null until Links is first read.
		/// </summary>
		internal object[] UnderlyingObjects
		{
			get;
			private set;
		}
		
		private FeatureChainLinkViewModel[] CreateChainLinkViewModels(FeatureChainLink[] links)
		{
			FeatureChainLinkViewModel[] viewModels
				= new FeatureChainLinkViewModel[links.Length];

			for(int i = 0; i < links.Length; ++i)
			{
				FeatureChainLink link = links[i];

				viewModels[i]
					= new FeatureChainLinkViewModel(
						m_action,
						link.Plug,
						link.Feature,
						link.Socket
						);
			}

			return viewModels;
		}

		#endregion

		#region Fields

		private Action<object[]> m_action;
		private FeatureChain m_featureChain;
		private object[] m_links;

		#endregion
	}
}
