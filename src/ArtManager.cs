using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LightningCommand
{
    public class ArtManager
    {
        public Dictionary<string, Texture2D> textures;

        public ArtManager()
        {
            textures = new Dictionary<string, Texture2D>();
        }

        /// <summary>
        /// Initializes the art manager, loads content (including textures, spritesheets)
        /// </summary>
        public void Initialize(ContentManager content, string[] textureFileNames)
        {
            //textures
            foreach (string fileName in textureFileNames)
            {
                string assetName = "Textures/" + fileName;
                textures.Add(fileName, content.Load<Texture2D>(assetName));
            }
        }

        /// <summary>
        /// Destroys and unallocates all art and art management variables.
        /// </summary>
        public void Destroy()
        {
            foreach (KeyValuePair<string, Texture2D> texture in textures)
            {
                texture.Value.Dispose();
            }
        }
    }
}
