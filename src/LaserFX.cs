/*
 * Places laser emitter sprites and the beams stretched between them over a grid drawing, driven by
 * the shared Game2 singleton's current round and drawing. When the round changes, SetupRound
 * builds two parallel rails from the grid's corner cells. Each frame, Update slides one emitter
 * along each rail by the drawing's laserProg and stretches a beam between the pair. Double mode
 * adds a second pair moving in reverse. With no active laser, everything is parked at (-20,-20,0).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

public class LaserFX : MonoBehaviour {
    public DrawingInstance laserDrawing;
    public Transform[] lasers;
    public Transform[] beams;

    /// <summary>
    /// Rail endpoints read every frame: emitters 0 and 2 travel s1 to e1, emitters 1 and 3 travel
    /// s2 to e2.
    /// </summary>
    private Vector3 s1, e1, s2, e2;

    private Round lastRound;

    public void SetupRound(){

        for (int i=0; i<lasers.Length; i++){
            lasers[i].position = new Vector3(-20,-20,0);
        }
        for (int i=0; i<beams.Length; i++){
            beams[i].position = new Vector3(-20,-20,0);
        }

        // Get points
        Vector3 p1 = laserDrawing.GetPosition(0, 0).pos;
        Vector3 p2 = laserDrawing.GetPosition(Game2.instance.currentDrawing.width-1, 0).pos;
        Vector3 p3 = laserDrawing.GetPosition(0, Game2.instance.currentDrawing.height-1).pos;
        Vector3 p4 = laserDrawing.GetPosition(Game2.instance.currentDrawing.width-1, Game2.instance.currentDrawing.height-1).pos;

        // Assign start/ends
        if (Game2.instance.currentRound.pattern.horizontal){
            // Horizontal rails run from row 0 to the last row, so the beam spans the width;
            // otherwise they run across columns.
            s1 = p1;
            e1 = p3;
            s2 = p2;
            e2 = p4;
        }
        else {
            s1 = p1;
            e1 = p2;
            s2 = p3;
            e2 = p4;
        }

        Vector3 dir = (e1 - s1).normalized;
        Vector3 dir2 = (s2 - s1).normalized;

        float propSize = laserDrawing.GetPropSize();
        float hs = propSize * 0.42f;
        float os = propSize * 0.6f;

        // Pushes endpoints 0.6 cells past the ends of each rail and 0.42 cells outward from the
        // other rail; with cell size 1, s1 moves -0.6 along dir and -0.42 along dir2.
        s1 += dir*-os + dir2*-hs;
        e1 += dir*os + dir2*-hs;
        s2 += dir*-os + dir2*hs;
        e2 += dir*os + dir2*hs;

        // Pair members face each other across the rails.
        lasers[0].up = dir2;
        lasers[1].up = -dir2;
        lasers[2].up = dir2;
        lasers[3].up = -dir2;

        beams[0].up = dir2;
        beams[1].up = dir2;
    }

    void Update () {
        // Setup runs once per new round object, and only after laserDrawing.original is set.
        if (lastRound != Game2.instance.currentRound && laserDrawing.original != null){
            SetupRound();
            lastRound = Game2.instance.currentRound;
        }

        if (Game2.instance.inGame && Game2.instance.currentDrawing != null && Game2.instance.currentRound.laser != Drawing.LaserType.Off){
            lasers[0].position = Vector3.Lerp(s1, e1, Game2.instance.currentDrawing.laserProg) - laserDrawing.reOffset;
            lasers[1].position = Vector3.Lerp(s2, e2, Game2.instance.currentDrawing.laserProg) - laserDrawing.reOffset;
            Vector3 v = lasers[1].position-lasers[0].position;
            // Centres the beam between its pair and sets its y scale to their distance, e.g. 3
            // units gives (1,3,1).
            beams[0].position = lasers[0].position + v*0.5f;
            beams[0].localScale = new Vector3(1,v.magnitude,1);

            if (Game2.instance.currentRound.laser == Drawing.LaserType.Double){
                // Using 1 - laserProg mirrors the first pair: at 0.25 this pair sits at 0.75.
                lasers[2].position = Vector3.Lerp(s1, e1, (1-Game2.instance.currentDrawing.laserProg)) - laserDrawing.reOffset;
                lasers[3].position = Vector3.Lerp(s2, e2, (1-Game2.instance.currentDrawing.laserProg)) - laserDrawing.reOffset;
                Vector3 v2 = lasers[3].position-lasers[2].position;
                beams[1].position = lasers[2].position + v2*0.5f; 
                beams[1].localScale = new Vector3(1,v2.magnitude,1);
            }
        }
        else {
            for (int i=0; i<lasers.Length; i++){
                lasers[i].position = new Vector3(-20,-20,0);
            }
            for (int i=0; i<beams.Length; i++){
                beams[i].position = new Vector3(-20,-20,0);
            }
        }
    } 
}
