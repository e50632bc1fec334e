/*
 * Base for features that hand out a cancellation token tied to connectivity. Constructing it
 * creates a token source, sends a warning report naming the feature and subscribes to the
 * connectivity service. A lost connection cancels the current source and sends an error report,
 * and a recovered connection installs a fresh source. Subclasses read CancellationToken.Token at
 * each call, so a request started between loss and recovery gets a token that is already
 * cancelled.
 */
using System ;
using System.Linq ;
using System.Reactive.Linq ;
using System.Threading ;
using Evvoto.Mobile.Core.Interfaces ;
using Evvoto.Mobile.Core.Models ;
using ReactiveUI ;
using Splat ;

namespace Evvoto.Mobile.Core.Features
{
	public class CancellableFeature : ReactiveObject, IDisposable
	{
		/// <summary>
		/// Not readonly, because the recovery handler swaps in a new source and Dispose sets it to
		/// null; after that, a subclass can no longer read a token from it.
		/// </summary>
		protected CancellationTokenSource CancellationToken ;
		protected readonly IDisposable Connection ;
		protected readonly IDisposable Recovered ;

		public CancellableFeature( )
		{
			string typeName = this.GetType( ).FullName ;
			CancellationToken = new CancellationTokenSource( ) ;
			Connection = Locator.Current.GetService< IConnectivityService >( ).HasInternet.Do( hasInternet =>
					{
						if( !hasInternet )
						{
							if( CancellationToken.Token.CanBeCanceled )
							{
								CancellationToken?.Cancel( ) ;
								if( !string.IsNullOrEmpty( typeName ) && typeName.Contains( "." ) )
								{
									// Only the last segment of the full type name is reported, so
									// Evvoto.Mobile.Core.Features.FeatureBasketVerify reports as
									// FeatureBasketVerify.
									string featureType = typeName.Split( '.' ).Last( ) ;
									var appCenterService = Locator.Current.GetService< IAppCenterService >( ) ;
									appCenterService.GenerateReport( new AppCenterLogModel {
										Severity = Severity.Error ,
										Properties = new System.Collections.Generic.Dictionary <string , string >( )
											{
												{"Feature lost connection", featureType}
											}
									} ) ;
								}
							}
						}
					} ).Subscribe( ) ;

			Recovered = Locator.Current.GetService< IConnectivityService >( ).InternetRecovered.Where( x => x ).Do( x =>
				{
					CancellationToken = new CancellationTokenSource( ) ;
				} ).Subscribe( ) ;
			if( !string.IsNullOrEmpty( typeName ) && typeName.Contains( "." ) )
			{
				string featureType = typeName.Split( '.' ).Last( ) ;
				var appCenterService = Locator.Current.GetService< IAppCenterService >( ) ;
				appCenterService.GenerateReport( new AppCenterLogModel {
					Severity = Severity.Warning ,
					Properties = new System.Collections.Generic.Dictionary< string , string >
							{
								{"Feature", featureType}
							}
				} ) ;
			}
		}

		public void Dispose( )
		{
			// A null source means Dispose has already run, so a second call returns here.
			if( CancellationToken == null || !CancellationToken.Token.CanBeCanceled )
				return ;
			CancellationToken.Cancel( ) ;
			CancellationToken.Dispose( ) ;
			Connection.Dispose( ) ;
			Recovered.Dispose( ) ;
			CancellationToken = null ;
		}
	}
}
