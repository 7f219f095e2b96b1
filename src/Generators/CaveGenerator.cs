/*
 * Carves winding tunnels and round caverns by sweeping ellipsoids of air along a random walk.
 * RecursiveGenerate, reached through Generator.Generate after the shared stream is reseeded, rolls
 * whether this chunk gets a cave, may carve a single cavern blob, then starts one tunnel. The long
 * Generate overload steps along with its own System.Random seeded from the shared stream, bending
 * direction and depth with smoothed noise, and at a random point splits into two thinner side
 * tunnels that run to the same end length. All tuning values come from Decorator.Instance.
 */
using UnityEngine;
using Braroria.Biomes;
using ZalmeRa;
using System;

namespace Braroria.Generators
{
    public class CaveGenerator : Generator
    {
        public CaveGenerator()
            : base()
        {
        }

        /// <summary>
        /// Cavern form: length -1 makes the long overload carve at a single step at its midpoint,
        /// so only one ellipsoid is cut, flattened by heightRatio 0.5.
        /// </summary>
        protected void Generate(int seed, Chunk chunk, double xPosition, double yPosition, double zPosition)
        {
            // With the defaults 1 and 6 the width spans 1 to 6.
            Generate(seed, chunk, xPosition, yPosition, zPosition,
                Mathf.Lerp(Decorator.Instance.cavernMinWidth, Decorator.Instance.cavernMaxWidth, Decorator.Instance.cavernWidthCurve.Evaluate(GameData.threadedRandom.NextFloat())), 0,
                0, -1, -1, .5f);
        }
        protected void Generate(int seed, Chunk chunk, double xPosition, double yPosition, double zPosition, float width, float direction, float depth, int length, int startingMaxLength, double heightRatio)
        {
            float directionChange = 0;
            float depthChange = 0;
            float depthScale = Decorator.Instance.cavesDepthScale;

            System.Random tileRandom = new System.Random(seed);
            // A start length below 1 means roll a fresh total from cavesMinLength up to
            // cavesMaxLength.
            if (startingMaxLength < 1)
                startingMaxLength = Decorator.Instance.cavesMinLength + tileRandom.Next(Decorator.Instance.cavesMaxLength - Decorator.Instance.cavesMinLength);
            bool expanded = false;
            // Example: startingMaxLength 100 gives length 50, where sin(50 * pi / 100) = 1, so the
            // cavern radius is cavesMinWidth + width.
            if (length == -1)
            {
                length = startingMaxLength / 2;
                expanded = true;
            }

            // Split step lies in [max/4, max/4 + max/2), e.g. 25 to 74 for a length of 100.
            int expansionPoint = tileRandom.Next(startingMaxLength / 2) + startingMaxLength / 4;
            // Drawn from the shared stream rather than tileRandom; true when 1 + Next(99) is at
            // most caveLowerDecayChance, 6 of 99 rolls by default.
            bool lowDecay = 1 + GameData.threadedRandom.Next(99) <= Decorator.Instance.caveLowerDecayChance;
            for (; length < startingMaxLength; length++)
            {
                // Radius swells from cavesMinWidth at the ends to cavesMinWidth + width at the
                // middle of the length.
                double xSize = (Decorator.Instance.cavesMinWidth + Math.Sin(length * Math.PI / startingMaxLength) * width);
                double ySize = xSize * heightRatio;

                xPosition += Math.Cos(direction);
                yPosition += Math.Sin(depth) * depthScale;
                zPosition += Math.Sin(direction);

                if (lowDecay)
                    depth *= Decorator.Instance.cavesLowDepthDecay;
                else
                    depth *= Decorator.Instance.cavesNormalDepthDecay;

                direction += directionChange * Decorator.Instance.caveDirectionDeviationStrength;
                depth += depthChange;

                directionChange *= Decorator.Instance.cavesDirectionDeviationDecay;
                depthChange *= Decorator.Instance.cavesDepthDeviationSmoothing;

                directionChange += (tileRandom.NextFloat() - tileRandom.NextFloat()) * tileRandom.NextFloat() * Decorator.Instance.cavesDirectionDeviation;
                depthChange += (tileRandom.NextFloat() * 2 - 1) * Decorator.Instance.cavesDepthRange;

                // Branch widths come from NextFloat * .5 + .5, so they never exceed 1, fail width
                // > 1 and never split again; the parent returns so only the branches go on.
                if (!expanded && length == expansionPoint && width > 1)
                {
                    Generate(tileRandom.Next(), chunk, xPosition, yPosition, zPosition, tileRandom.NextFloat() * .5f + .5f, direction - Mathf.PI * .5f, depth / 3f, length, startingMaxLength, 1);
                    Generate(tileRandom.Next(), chunk, xPosition, yPosition, zPosition, tileRandom.NextFloat() * .5f + .5f, direction + Mathf.PI * .5f, depth / 3f, length, startingMaxLength, 1);
                    return;
                }

                int lowerX = LairMaths.FloorDouble(xPosition - xSize);
                int upperX = LairMaths.FloorDouble(xPosition + xSize);
                int lowerY = LairMaths.FloorDouble(yPosition - ySize);
                int upperY = LairMaths.FloorDouble(yPosition + ySize);
                int lowerZ = LairMaths.FloorDouble(zPosition - xSize);
                int upperZ = LairMaths.FloorDouble(zPosition + xSize);

                // Row 0 is never carved, and the descending loop below stops above lowerY.
                if (lowerY < 1)
                    lowerY = 1;
                if (upperY > WorldSettings.Instance.totalWorldHeight)
                    upperY = WorldSettings.Instance.totalWorldHeight;

                for (int tileX = lowerX; tileX < upperX; tileX++)
                {
                    double fromCenterX = (tileX - xPosition) / xSize;
                    for (int tileZ = lowerZ; tileZ < upperZ; tileZ++)
                    {
                        double fromCenterZ = (tileZ - zPosition) / xSize;
                        if (fromCenterX * fromCenterX + fromCenterZ * fromCenterZ < 1.0)
                        {
                            for (int tileY = upperY; tileY > lowerY; tileY--)
                            {
                                double fromCenterY = (tileY - yPosition) / ySize;
                                // Requiring fromCenterY above -0.7 cuts off the lowest part of
                                // each ellipsoid, giving a flatter floor.
                                if (fromCenterY > -0.7 && fromCenterX * fromCenterX + fromCenterY * fromCenterY + fromCenterZ * fromCenterZ < 1.0)
                                {
                                    BlockType currentBlock = chunk.GetBlock(tileX, tileY, tileZ).type;
                                    // Water or sand ends this tunnel at once; air already carved
                                    // stays.
                                    if (currentBlock == BlockType.Water || currentBlock == BlockType.Sand)
                                        return;
                                    chunk.SetBlock(tileX, tileY, tileZ, BlockType.Air, true, false, true, true);
                                }
                            }
                        }
                    }
                }

                // Single-step cavern mode stops after one carve.
                if (expanded)
                    break;
            }
        }

        protected override void RecursiveGenerate(Chunk chunk)
        {
            // 1 + Next(99) is 1 to 99; with caveSpawnChance 90 only rolls 90 to 99 pass, 10 of 99.
            if ((1 + GameData.threadedRandom.Next(99)) >= Decorator.Instance.caveSpawnChance)
            {
                double xPosition = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                double yPosition = Decorator.Instance.cavesMinSpawnHeight + GameData.threadedRandom.Next(WorldSettings.Instance.seaLevel + WorldSettings.Instance.maxTerrainHeight - Decorator.Instance.cavesMinSpawnHeight);
                double zPosition = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);

                if (Decorator.Instance.enableCaverns && (1 + GameData.threadedRandom.Next(99)) >= Decorator.Instance.cavernSpawnChance)
                    Generate(GameData.threadedRandom.Next(), chunk, xPosition, yPosition, zPosition);

                float width = Mathf.Lerp(Decorator.Instance.cavesMinWidth, Decorator.Instance.cavesMaxWidth, Decorator.Instance.cavesWidthCurve.Evaluate(GameData.threadedRandom.NextFloat()));
                float startingDirection = GameData.threadedRandom.NextFloat() * Mathf.PI * 2;
                float depth = (GameData.threadedRandom.NextFloat() - GameData.threadedRandom.NextFloat()) * Mathf.PI * 2;

                if (1 + GameData.threadedRandom.Next(99) <= Decorator.Instance.thickerCaveChance)
                    width *= GameData.threadedRandom.NextFloat() * GameData.threadedRandom.NextFloat() * (Decorator.Instance.thickerCavesMaxScale - 1) + 1;

                // Generate adds cavesMinWidth back, so the peak radius equals the width chosen
                // above; e.g. 4 becomes 2.5 here and peaks at 1.5 + 2.5.
                width -= Decorator.Instance.cavesMinWidth;

                Generate(GameData.threadedRandom.Next(), chunk, xPosition, yPosition, zPosition, width, startingDirection, depth, 0, 0, 1);
            }
        }
    }
}
