using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ImageSourceMetadata;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Provides image sources that best match given requirements, caching the results.
	/// </summary>
	[ExportService(ServiceType.Both, typeof(IImageSourceProvider))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class ImageSourceProvider : IImageSourceProvider
	{
		public ImageSourceProvider()
		{
			m_imageSources = new Dictionary<ImageSourceRequirements, ImageSource>();
		}

		// The image source candidate providers, found using MEF.
		[ImportMany(AllowRecomposition = true)]
		public IImageSourceCandidateProvider[] CandidateProviders { get; set; }

		public ImageSource GetImageSource(ImageSourceRequirements requirements)
		{
			// The cache is checked first; a cached null is indistinguishable from a miss, so a
			// requirement no provider can satisfy is asked of every provider again on each call.
			return GetCachedImageSource(requirements) ?? GetImageSourceFromProviders(requirements);
		}

		#region Private members

		private ImageSource GetCachedImageSource(ImageSourceRequirements requirements)
		{
			ImageSource result;
			return m_imageSources.TryGetValue(requirements, out result) ? result : null;
		}

		private ImageSource GetImageSourceFromProviders(ImageSourceRequirements requirements)
		{
            // CandidateProviders may be null before MEF composition and may hold nulls after
            // recomposition; both are treated as no candidates.
            IImageSourceCandidateProvider[] candidateProviders = this.CandidateProviders ?? new IImageSourceCandidateProvider[0];
            IImageSourceCandidateProvider[] providers = candidateProviders.Where(p => p != null).ToArray();
            int length = providers.Length;
            ImageSourceResult[] results = new ImageSourceResult[length];
			for (int i = 0; i != length; ++i)
				results[i] = providers[i].GetImageSource(requirements);
			ImageSource b = BestResult(requirements.Size, results);
            // The winner is cached even when null, so later recomposition adding better providers
            // will not replace an earlier non-null result for the same requirements.
            m_imageSources[requirements] = b;
			return b;
		}

		// Selects the "best" image source from the given results, given the required size.
		private ImageSource BestResult(int requiredSize, ImageSourceResult[] results)
		{
			// Results without a candidate never compete; with none left the method returns null,
			// with one it is returned without scoring.
			results = results.Where(r => r.Candidate != null).ToArray();
			switch (results.Length)
			{
				case 0: return null;
				case 1: return results[0].Candidate;
			}
			// OrderByDescending is a stable sort, so on equal scores the earliest provider in
			// CandidateProviders order wins.
			var role = results
				.Select(r => new { Result = r, Score = GetScore(requiredSize, r) })
				.OrderByDescending(a => a.Score);
			return role.Select(a => a.Result).First().Candidate;
		}

		// Returns a score for the given result with respect to a required image size.
		// The closer the result's image size is to the required size, the higher the
		// score; the match criterion of the result adds to it.
		private int GetScore(int requiredSize, ImageSourceResult result)
		{
			return GetSizeMatchScore(requiredSize, result.Size) + GetMatchCriterionScore(result.MatchCriterion);
		}

		// Score between 0 and 100 (inclusive). 100 means best match, 0 means most lousy match.
		private int GetSizeMatchScore(int requiredSize, int actualSize)
		{
			// The smaller size is always divided by the larger, so the ratio is at most 1.
			// Example: required 32, actual 48 gives 32/48 = 0.667, score 67; actual 16 gives 0.5,
			// score 50. A zero size divides by zero in double arithmetic and yields NaN or
			// infinity before the int cast.
			double value = requiredSize < actualSize
				? (double)requiredSize / (double)actualSize
				: (double)actualSize / (double)requiredSize;
			return (int)Math.Round(100d * value, MidpointRounding.AwayFromZero);
		}

		// The higher the return value the better the match is between the result and the required size.
		private int GetMatchCriterionScore(ImageSourceMatchCriterion criterion)
		{
			// Criterion scores of 0 to 5 only separate candidates whose size scores are equal or
			// differ by a few points; a size score gap above 5 always outweighs the criterion.
			switch (criterion)
			{
				case ImageSourceMatchCriterion.None		: return 0;
				case ImageSourceMatchCriterion.Length	: return 1;
				case ImageSourceMatchCriterion.Width	: return 2;
				case ImageSourceMatchCriterion.Exact	: return 3;
				// Any criterion not listed scores 5, above Exact.
				default									: return 5;
			}
		}

		private Dictionary<ImageSourceRequirements, ImageSource> m_imageSources;

        #endregion
    }
}
