/*
 * Maps numbers through a curve defined by points: it evaluates Y from X, and X from Y when the
 * points allow it. Points arrive through a plug or a property. Validation sorts and deduplicates
 * them and records a CurveState, which decides which directions may be evaluated. Interpolators
 * come from a configurable resource provider, are created on first use and fitted to the points
 * (inverted for Y to X), and are discarded when the provider changes. GetX and GetY evaluate under
 * SyncLock and send the result on the X or Y socket.
 */
using System;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.ResourceProvision;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace DALLETRA.TransformFramework.Features.Transforms
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_Curve", DescriptionKey = "Description_Curve")]
    [FeatureCategory(typeof(TextResources), "Category_Transforms")]
    [FeatureConnectorDescription("X", typeof(TextResources), "FCD_Curve_X")]
    [FeatureConnectorDescription("Y", typeof(TextResources), "FCD_Curve_Y")]
    [FeatureConnectorDescription("Points", typeof(TextResources), "FCD_Curve_Points")]
    [FeatureConnectorDescription("GetX", typeof(TextResources), "FCD_Curve_GetX")]
    [FeatureConnectorDescription("GetY", typeof(TextResources), "FCD_Curve_GetY")]
    public class Curve : ConnectorHost
    {
        [NonSerialized] private ISocket m_xSocket;
        [NonSerialized] private ISocket m_ySocket;
        private Point[] m_points;
        private CurveState m_state;
        /// <summary>
        /// Interpolators are not serialized. After deserialization they are rebuilt on demand from
        /// the provider and the stored points.
        /// </summary>
        [NonSerialized] private IInterpolater m_xyInterpolater;
        [NonSerialized] private IInterpolater m_yxInterpolater;
        /// <summary>
        /// OptionalField lets data serialized without a provider still deserialize, and this field
        /// stays null until a provider is set.
        /// </summary>
        [OptionalField] private IResourceProvider<IInterpolater> m_provider;

        public Curve()
        {
        }

        public Curve(string name) : base(name) { }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<Point[]>("Points", SetPoints);
            AddPlug<double>("GetX", GetX);
            AddPlug<double>("GetY", GetY);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<double>("X");
            AddSocket<double>("Y");
        }

        protected ISocket XSocket
        {
            get { return m_xSocket ?? (m_xSocket = GetSocketByName("X")); }
        }

        protected ISocket YSocket
        {
            get { return m_ySocket ?? (m_ySocket = GetSocketByName("Y")); }
        }

        protected virtual void SetPoints(Point[] points)
        {
            Points = points;
        }

        protected virtual void GetX(double y)
        {
            IInterpolater interpolater;
            bool validCurve;
            lock (SyncLock)
            {
                // Mapping Y to X needs the Ok state. YToXMappingDisabled is enough only for GetY.
                validCurve = (State == CurveState.Ok);
                interpolater = validCurve ? GetYXInterpolater() : null;
            }
            // Validity is checked outside the lock. The interpolator captured under the lock is
            // then evaluated under the lock again.
            CheckCurveAndInterpolaterState(validCurve, TextResources.ErrMsg_InvalidGetXCurve, interpolater);

            var x = 0.0;
            try
            {
                lock (SyncLock)
                {
                    x = interpolater.Evaluate(y);
                }
            }
            catch (Exception e)
            {
                // Any evaluation failure is reported with the input value in the message and the
                // original exception attached.
                Throw(string.Format(TextResources.ErrMsg_FailedToMapYToX, y), e, true);
            }
            TriggerSocket(XSocket, x);
        }

        protected virtual void GetY(double x)
        {
            IInterpolater interpolater;
            bool validCurve;
            CurveState state;
            lock (SyncLock)
            {
                state = State;
                validCurve = (state == CurveState.Ok || state == CurveState.YToXMappingDisabled);
                interpolater = validCurve ? GetXYInterpolater() : null;
            }
            CheckCurveAndInterpolaterState(validCurve, TextResources.ErrMsg_InvalidGetYCurve, interpolater);

            var y = 0.0;
            try
            {
                lock (SyncLock)
                {
                    y = interpolater.Evaluate(x);
                }
            }
            catch (Exception e)
            {
                Throw(string.Format(TextResources.ErrMsg_FailedToMapXToY, x), e, true);
            }
            TriggerSocket(YSocket, y);
        }

        private void CheckCurveAndInterpolaterState(bool validCurve, string invalidCurveErrMsg, IInterpolater interpolater)
        {
            if (!validCurve)
            {
                // An invalid curve is reported before a missing interpolator. The interpolator is
                // missing when no provider is set or the provider failed to supply one.
                Throw(invalidCurveErrMsg, true);
            }
            if (interpolater == null)
            {
                Throw(TextResources.ErrMsg_NoInterpolater, true);
            }
        }

        [LocalizedDescription(typeof(TextResources), "LD_Curve_Points")]
        [DefaultValue(null)]
        public Point[] Points
        {
            get { return m_points; }
            set
            {
                lock (SyncLock)
                {
                    // ValidatePoints may replace value with a sorted, deduplicated array, and that
                    // array is what gets stored rather than the caller's.
                    var state = ValidatePoints(ref value);
                    State = state;
                    m_points = value;
                    if (state == CurveState.Ok || state == CurveState.YToXMappingDisabled)
                    {
                        // Only interpolators that already exist are refitted here, because
                        // FitPoints skips null ones; those created later are fitted from Points at
                        // creation. In invalid states the existing interpolators keep their old
                        // fit, but GetX and GetY reject the call before using them.
                        FitPoints(value, m_xyInterpolater);
                    }
                    if (state == CurveState.Ok)
                    {
                        // In the Ok state Y rises strictly with X, so the inverted points are
                        // already in ascending order of their new X and need no sort.
                        var reversedPoints = InvertPoints(value, false);
                        FitPoints(reversedPoints, m_yxInterpolater);
                    }
                }
            }
        }

        [LocalizedDescription(typeof(TextResources), "LD_Curve_State")]
        [DefaultValue(CurveState.NotSet)]
        public CurveState State
        {
            get { return m_state; }
            private set { m_state = value; }
        }

        private CurveState ValidatePoints(ref Point[] points)
        {
            // Null gives NotSet. Fewer than two points gives TooFewPoints, and the array is left
            // unsorted.
            var state = points == null ? CurveState.NotSet : CurveState.Ok;
            if (points != null)
            {
                if (points.Length < 2)
                {
                    state = CurveState.TooFewPoints;
                }
                else
                {
                    // The points are sorted by X, and then exact duplicate points are removed.
                    points = points.OrderBy(p => p.X).Distinct().ToArray();
                    // Inverting, sorting by the old Y and inverting back gives the points in Y
                    // order. Because the sort is stable, this matches the X order only when Y
                    // never decreases along X, and the distinct-Y count then rules out ties. For
                    // example, (0,0),(1,2),(2,1) reorders to (0,0),(2,1),(1,2), so Y-to-X mapping
                    // is disabled.
                    var reversedPoints = InvertPoints(points, true);
                    var originalPoints = InvertPoints(reversedPoints, false);
                    if (!points.SequenceEqual(originalPoints) ||
                        points.Select(p => p.Y).Distinct().Count() != points.Length)
                    {
                        state = CurveState.YToXMappingDisabled;
                    }
                    // This check runs last, so it overrides the earlier state. For example, (1,2)
                    // and (1,3) both survive Distinct but share an X.
                    if (points.Count() != points.Select(p => p.X).Distinct().Count())
                    {
                        state = CurveState.MultipleYValuesForSingleX;
                    }
                }
            }
            return state;
        }

        private static Point[] InvertPoints(Point[] points, bool sort)
        {
            var transformedPoints = points.Select(p => new Point(p.Y, p.X));
            transformedPoints = sort ? transformedPoints.OrderBy(p => p.X) : transformedPoints;
            return transformedPoints.ToArray();
        }

        private IInterpolater GetXYInterpolater()
        {
            // The interpolator is created on first use. If the provider yields nothing, the field
            // stays null and creation is tried again on the next call. Callers hold SyncLock.
            if (m_xyInterpolater == null)
            {
                m_xyInterpolater = CreateInterpolater();
                FitPoints(Points, m_xyInterpolater);
            }
            return m_xyInterpolater;
        }

        private void FitPoints(Point[] points, IInterpolater interpolater)
        {
            if (points != null && interpolater != null)
            {
                interpolater.Fit(points.Select(p => p.X).ToArray(), points.Select(p => p.Y).ToArray());
            }
        }

        private IInterpolater GetYXInterpolater()
        {
            if (m_yxInterpolater == null)
            {
                m_yxInterpolater = CreateInterpolater();
                // This is only reached in the Ok state, where Points is non-null and has at least
                // two entries.
                var reversedPoints = InvertPoints(Points, false);
                FitPoints(reversedPoints, m_yxInterpolater);
            }
            return m_yxInterpolater;
        }

        [Browsable(false)]
        public IResourceProvider<IInterpolater> Provider
        {
            get { return m_provider; }
            set
            {
                m_provider = value;
                // Discarding the interpolators makes the next GetX or GetY create them from the
                // new provider.
                NullifyExistingInterpolaters();
            }
        }

        [LocalizedDescription(typeof(TextResources), "LD_Curve_ProviderAndType")]
        [DisplayName("Provider")]
        public ProviderAndType ProviderAndType
        {
            get
            {
                // With no provider set, this reports only the IInterpolater type. Setting a
                // provider of another resource type leaves Provider null.
                return Provider == null ? new ProviderAndType(typeof(IInterpolater)) : new ProviderAndType(Provider);
            }
            set
            {
                Provider = value.Provider as IResourceProvider<IInterpolater>;
            }
        }

        private IInterpolater CreateInterpolater()
        {
            if (Provider == null)
            {
                return null;
            }
            var result = Provider.GetResource();
            // A failed resource request gives null, not an exception.
            return result.Failed ? null : result.Resource;
        }

        private void NullifyExistingInterpolaters()
        {
            m_xyInterpolater = m_yxInterpolater = null;
        }
    }
}
