/*
 * Cuts long, tall, narrow ravines through chunks at or below ground level. RecursiveGenerate, run
 * after Generator.Generate reseeds the shared stream, rolls the spawn chance and start values,
 * then GenerateRavine walks horizontally at a fixed height with its own System.Random, carving a
 * stretched ellipsoid each step. The public data array is refilled per call with a squared factor
 * for each world row that narrows some rows more than others, so it must hold at least
 * totalWorldHeight entries before use.
 */
using UnityEngine;
using ZalmeRa;
using System;
using Braroria.Biomes;

namespace Braroria.Generators
{
    public class RavineGenerator : Generator
    {
        public float[] data;

        public RavineGenerator()
            : base()
        {
        }

        private void GenerateRavine(int seed, Chunk chunk, double xPosition, double yPosition, double zPosition, float width,
            float startingDirection)
        {
            double heightRatio = Decorator.Instance.ravineHeightRatio;
            float widthDeviation = Decorator.Instance.ravineWidthDeviation;
            bool foundStop = false;
            int foundBlocks = 0;

            double minWidth = Decorator.Instance.ravineMinWidth;

            System.Random tileRandom = new System.Random(seed);

            float directionChange = 0;
            float rowFactor = 0;


            for (int i = 0; i < WorldSettings.Instance.totalWorldHeight; i++)
            {
                // Row 0 always gets a factor and each later row redraws with chance 1/3, otherwise
                // repeating the last; a bigger factor narrows that row.
                if (i == 0 || tileRandom.Next(3) == 0)
                    rowFactor = 1 + tileRandom.NextFloat() * tileRandom.NextFloat();

                data[i] = rowFactor * rowFactor;
            }
            int startingMaxLength = (int)Mathf.Lerp(Decorator.Instance.ravineMinLength, Decorator.Instance.ravineMaxLength, Decorator.Instance.ravineLengthCurve.Evaluate(tileRandom.NextFloat()));

            float directionChangeScale = 1f / Decorator.Instance.ravineDirectionSmoothing;
            // With the default deviation 0.25 the width multiplier falls in [0.75, 1).
            float minWidthMultiplier = 1 - widthDeviation;
            float minHeightMultiplier = 1 - Decorator.Instance.ravineHeightDeviation;
            for (int length = 0; length < startingMaxLength; length++)
            {
                // Radius grows from minWidth at the ends to minWidth + width mid-way.
                double xSize = (minWidth + Math.Sin(length * Math.PI / startingMaxLength) * width);
                double ySize = (xSize * heightRatio);

                xSize *= minWidthMultiplier + tileRandom.NextFloat() * widthDeviation;
                ySize *= minHeightMultiplier + tileRandom.NextFloat() * Decorator.Instance.ravineHeightDeviation;

                // Only x and z move, so the ravine keeps its starting height.
                xPosition += Math.Cos(startingDirection);
                zPosition += Math.Sin(startingDirection);

                startingDirection += directionChange * directionChangeScale;
                directionChange *= .5f;

                directionChange += (tileRandom.NextFloat() - tileRandom.NextFloat()) * tileRandom.NextFloat() * Decorator.Instance.ravineDirectionDeviation;

                int lowerX = LairMaths.FloorDouble(xPosition - xSize);
                int upperX = LairMaths.FloorDouble(xPosition + xSize);
                int lowerY = LairMaths.FloorDouble(yPosition - ySize);
                int upperY = LairMaths.FloorDouble(yPosition + ySize);
                int lowerZ = LairMaths.FloorDouble(zPosition - xSize);
                int upperZ = LairMaths.FloorDouble(zPosition + xSize);

                if (lowerY < 1)
                    lowerY = 1;
                if (upperY > WorldSettings.Instance.totalWorldHeight)
                    upperY = WorldSettings.Instance.totalWorldHeight;

                // Once carving has begun, a step past half length whose previous step carved
                // nothing ends the ravine; foundBlocks still holds that step's count here.
                if (foundStop)
                {
                    if (foundBlocks == 0 && length > (startingMaxLength / 2))
                        return;
                }

                foundBlocks = 0;
                for (int tileX = lowerX; tileX < upperX; tileX++)
                {
                    double xSizeFromCenter = (tileX - xPosition) / xSize;
                    for (int tileZ = lowerZ; tileZ < upperZ; tileZ++)
                    {
                        double zSizeFromCenter = (tileZ - zPosition) / xSize;
                        if (xSizeFromCenter * xSizeFromCenter + zSizeFromCenter * zSizeFromCenter < 1.0)
                        {
                            for (int tileY = lowerY; tileY < upperY; tileY++)
                            {
                                double ySizeFromCenter = (tileY - yPosition) / ySize;

                                // tileY is at least 1, so data[tileY - 1] stays in range; a larger
                                // data value shrinks that row's horizontal extent.
                                if (((xSizeFromCenter * xSizeFromCenter + zSizeFromCenter * zSizeFromCenter) * data[tileY - 1] + (ySizeFromCenter * ySizeFromCenter) / heightRatio) < 1)
                                {
                                    BlockType typeToPlace = chunk.GetBlock(tileX, tileY, tileZ).type;
                                    // Water or sand ends the ravine at once; air already carved
                                    // stays.
                                    if (typeToPlace == BlockType.Water || typeToPlace == BlockType.Sand)
                                        return;

                                    chunk.SetBlock(tileX, tileY, tileZ, BlockType.Air, true, false, true, true);
                                    foundStop = true;
                                    foundBlocks++;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void RecursiveGenerate(Chunk chunk)
        {
            // With ravineSpawnChance 50, rolls 50 to 99 pass, 50 of 99.
            if (chunk.chunkIndex.Y <= WorldSettings.Instance.groundLevelChunkY && (1 + GameData.threadedRandom.Next(99)) >= Decorator.Instance.ravineSpawnChance)
            {
                int xPosition = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                int zPosition = GameData.threadedRandom.Next(ChunkManager.Instance.chunkWidth);
                // Only the span above ravineMinWidth is scaled because GenerateRavine adds the
                // minimum back; a curve value of 0.5 with the defaults gives 1.25 and a peak
                // radius of 2.75 before deviation.
                float width = Decorator.Instance.ravineWidthCurve.Evaluate(GameData.threadedRandom.NextFloat()) * (float)(Decorator.Instance.ravineMaxWidth - Decorator.Instance.ravineMinWidth);
                int yPosition = GameData.threadedRandom.Next(ChunkManager.Instance.chunkHeight);
                float startingDirection = GameData.threadedRandom.NextFloat() * Mathf.PI * 2;
                GenerateRavine(GameData.threadedRandom.Next(), chunk, xPosition, yPosition, zPosition, width, startingDirection);
            }
        }
    }
}
