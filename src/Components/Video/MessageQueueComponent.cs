/*
 * Collects game messages into two queues and shows one blocking message at a time as text over a
 * background sprite. Each Update moves the active scene's Messages into the blocking queue. When
 * no message is showing, it then dequeues the next one and pauses the scene manager. Draw renders
 * only that current message, so notifications are queued but not drawn here. Clearing the current
 * message also pops the input manager, after which the next Update may show another message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ArcadeTowerDefense.Input;
using Extensions=ArcadeTowerDefense.Extensions;

using ArcadeTowerDefense.Screens;
namespace ArcadeTowerDefense.Components.Video
{
	public struct GameMessage
	{
		public string Message;
		public GameMessage(string message)
		{
			Message = message;
		}
	}

	public class MessageQueueComponent : DrawableGameComponent
	{
		SceneManagerComponent activeScene;
		Queue<GameMessage>notificationQueue;
		Queue<GameMessage>blockingMessageQueue;
		SpriteBatch spriteBatch;
		SpriteFont spriteFont;
		Texture2D texture;
		/// <summary>
		/// Null while nothing is shown; a value here stops further dequeues until it is cleared.
		/// </summary>
		GameMessage? currentBlockingMessage;

		IControlSchemeManager inputManager;

		Rectangle sourceRectangle;

		public MessageQueueComponent (Game game,
		                              SceneManagerComponent activeScene,
		                              IControlSchemeManager inputManager,
		                              SpriteBatch spriteBatch,
		                              SpriteFont font,
		                              Texture2D texture,
		                              Rectangle messageBackgroundSourceRectangle) : base (game)
		{
			this.activeScene = activeScene;
			this.notificationQueue = new Queue<GameMessage>();
			this.blockingMessageQueue = new Queue<GameMessage>();
			this.spriteBatch = spriteBatch;
			this.inputManager = inputManager;
			this.texture = texture;
			this.sourceRectangle = messageBackgroundSourceRectangle;
			this.spriteFont = font;
		}

		/// <summary>
		/// Messages queued without a delivery type default to blocking.
		/// </summary>
		public void QueueMessage(GameMessage message)
		{
			QueueMessage (message,MessageDeliveryType.BlockingGameMessage);
		}

		public void QueueMessage(GameMessage message, MessageDeliveryType deliveryType)
		{
			switch(deliveryType)
			{
			case MessageDeliveryType.BlockingGameMessage:
				blockingMessageQueue.Enqueue (message);
				break;
			case MessageDeliveryType.Notification:
				notificationQueue.Enqueue (message);
				break;
			default:
				// Any other enum value, such as one cast from an integer, throws here.
				throw new InvalidOperationException("Unexpected MessageDeliveryType specified.");
			}
		}

		public override void Draw (GameTime gameTime)
		{
			// Here's where we'll draw the message component.
			if(currentBlockingMessage.HasValue)
			{
				// Since we're drawing this - there's no spritebatch currently open.
				spriteBatch.Begin ();
				// Background and text are both drawn at the screen origin, with the text over the
				// sprite region.
				spriteBatch.Draw(texture,Vector2.Zero,sourceRectangle,Color.White);
				spriteBatch.DrawString(spriteFont,currentBlockingMessage.Value.Message,Vector2.Zero,Color.White);
				spriteBatch.End ();
			}
			base.Draw (gameTime);
		}

		public override void Update (GameTime gameTime)
		{
			// Let's pull everything from the GameState's Scene that needs this specified.
			if(activeScene.GameState != null && activeScene.GameState.ActiveScene != null)
			{
				if(activeScene.GameState.ActiveScene.Messages.Count > 0)
				{
					for(int i = 0; i < activeScene.GameState.ActiveScene.Messages.Count; i++)
					{
						blockingMessageQueue.Enqueue (activeScene.GameState.ActiveScene.Messages[i]);
					}
					// Clearing after copying keeps the same scene messages from being queued again
					// next frame.
					activeScene.GameState.ActiveScene.Messages.Clear ();
				}
			}
			// Get the game to pause the simulation, because blocking messages are set.
			if(blockingMessageQueue.Count > 0 && !currentBlockingMessage.HasValue)
			{
				// We should pause the scenemanager because we need to acknowledge the blocking message.
				currentBlockingMessage = blockingMessageQueue.Dequeue ();
				// Pauses only on the frame a message becomes current, not on every frame it stays
				// shown.
				activeScene.Pause();
			}
			
			base.Update (gameTime);
		}

		void ClearBlockingMessage()
		{
			// Resetting to null lets the next Update dequeue the following blocking message.
			currentBlockingMessage = null;
			inputManager.Pop();
		}
	}
}
