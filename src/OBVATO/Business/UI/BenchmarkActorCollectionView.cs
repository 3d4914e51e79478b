/*
 * Lets the user add employee actors to a benchmark actor collection and edit an actor's details
 * from that list. Each chosen actor is wrapped in a JCPublishTo. Editing an item copies the
 * refreshed email choices back into it.
 */
namespace OBVATO.Business.UI
{
	using OBVATO.Business.Model;
	using OBVATO.Classes;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.UI;
	using OBVATO.Utilities;
	using System.Linq;

	public class BenchmarkActorCollectionView : BusinessObjectCollectionView
	{
		public BenchmarkActorCollectionView( BenchmarkActorCollectionModel actors, Context context = null, JCContainerManager containerManager = null ) : 
			base( actors, context, containerManager ) { }
		
		protected override void ExecuteAddItem( object parameter )
		{
			// Only physical actors are offered. They are filtered by a string made of
			// "systemroles:" followed by the employee property id.
			var selectedActors = ActorHelper.SelectActors( Context, ActorMenuType.PhysicalActor, $"{"systemroles"}:{ActorPropIds.Employee}" );

			foreach ( Actor actor in selectedActors )
			{
				// Actors are matched by related actor id, so choosing an actor who is already
				// listed adds nothing.
				if ( !Actors.Any( x => x.RelatedActor.Id == actor.Id ) )
				{
					Actors.Add( new JCPublishTo( actor ) );
				}
			}
		}

		protected override object GetId( object item )
		{
			var publishTo = item as JCPublishTo;
			// Any item that is not a JCPublishTo gets the id 0.
			return publishTo != null ? publishTo.RelatedActor.Id : 0;
		}

		protected override string GetCollectionErrorMsg( int errorLvl = 0 )
		{
			return Actors?.GetCollectionErrorMsg( "  • ", errorLvl );
		}

		/// <summary>
		/// This is null when Collection is not a BenchmarkActorCollectionModel, and
		/// GetCollectionErrorMsg then returns null through the ?. operator.
		/// </summary>
		protected BenchmarkActorCollectionModel Actors => Collection as BenchmarkActorCollectionModel;

		protected override void ExecuteOpenItem( object parameter )
		{
			if ( parameter != null && parameter is JCPublishTo )
			{
				var actor = ( parameter as JCPublishTo ).RelatedActor;
				if ( actor == null )
				{
					return;
				}

				var editor = new JCEditActorModel( actor, false, null, true );
				if ( editor.ShowDialog() )
				{
					// A temporary JCPublishTo is built from the edited actor only to take its
					// email list and selected email. The existing item stays in the collection.
					JCPublishTo data = new JCPublishTo( editor.Data );
					( parameter as JCPublishTo ).AvailableEmails = data.AvailableEmails;
					( parameter as JCPublishTo ).SelectedEmail = data.SelectedEmail;
				}
			}
		}
		protected override bool CanExecuteOpenItem( object paramter )
		{
			return true;
		}
	}
}
