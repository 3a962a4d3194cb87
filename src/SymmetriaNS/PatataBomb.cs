/*
 * Moves and scales a marker over the pieces to show the timed bomb of Game2's current drawing. It
 * keeps two cells, the bomb's current and previous grid position plus input quad, and each frame
 * lerps between their pieces as the drawing's transition value runs, growing as bomb time runs
 * out. It appears once the drawing has bomb time and either a round is done or the countdown is
 * over. It hides off-screen when the game ends, the drawing is gone or the bomb explodes.
 */
using UnityEngine;

namespace SymmetriaNS {
    public class PatataBomb : MonoBehaviour {
        public AnimationCurve ac;
        /// <summary>
        /// x, y and i are the bomb's current cell and quad; x2, y2 and i2 are the cell it is moving
        /// from.
        /// </summary>
        int x, y, x2, y2, i, i2;
        bool showing = true;
        void Update() {
            if(!showing && Game2.instance.inGame && Game2.instance.currentDrawing != null && Game2.instance.currentDrawing.patataTime > 0) {
                if(Game2.instance.roundsDone > 0 || Game2.instance.currentDrawing.countDown <= 0) {
                    showing = true;

                    x = Game2.instance.currentDrawing.patataX;
                    y = Game2.instance.currentDrawing.patataY;
                    i = Game2.instance.currentDrawing.patataInput;

                    // The previous cell starts equal to the current one, so the marker appears in
                    // place without sliding in.
                    x2 = Game2.instance.currentDrawing.patataX;
                    y2 = Game2.instance.currentDrawing.patataY;
                    i2 = Game2.instance.currentDrawing.patataInput;
                }
            }

            if(showing) {
                if(!Game2.instance.inGame || Game2.instance.currentDrawing == null || Game2.instance.currentDrawing.patataExploded) {
                    showing = false;
                    transform.position = new Vector3(0f, -20f, 0f);
                }
            }
            
            if (showing) {
                if(Game2.instance.currentDrawing != null) {
                    // When the bomb moves, the old target becomes the start of the new slide.
                    if((Game2.instance.currentDrawing.patataX != x || Game2.instance.currentDrawing.patataY != y || Game2.instance.currentDrawing.patataInput != i)) {
                        x2 = x;
                        y2 = y;
                        i2 = i;
                        x = Game2.instance.currentDrawing.patataX;
                        y = Game2.instance.currentDrawing.patataY;
                        i = Game2.instance.currentDrawing.patataInput;
                    }
                }

                // Pieces are stored per quad in a flat array, column by column: cell (2, 3) with
                // height 5 is index 13.
                CubiInstance ci = Game2.instance.reflex_quad[i].instances[x * Game2.instance.reflex_quad[i].original.height + y];
                Vector3 newPos = ci.transform.position;
                Vector3 oldPos = Game2.instance.reflex_quad[i2].instances[x2 * Game2.instance.reflex_quad[i2].original.height + y2].transform.position;

                // This is 0 when patataTransition equals its max and 1 when it reaches 0; for
                // example, 0.25 of 1 gives 0.75 of the way to the new cell.
                float transition = 1f - Game2.instance.currentDrawing.patataTransition / Game2.instance.currentDrawing.patataTransitionMax;
                transform.position = Vector3.Lerp(oldPos, newPos, transition);

                // The scale grows from 1 at full bomb time to 2 at none; for example, 3 s left of
                // 12 gives 1.75.
                float scaling = Mathf.Lerp(1f, 2f, 1f - Game2.instance.currentDrawing.patataTime / Game2.instance.currentDrawing.patataTimeMax);

                float scaleInter = ac.Evaluate(transition);
                transform.localScale = Vector3.one * scaling * scaleInter;

                transform.localRotation = ci.transform.localRotation;


            }
        }
    }
}
