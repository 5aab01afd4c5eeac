/*
 * Builds and tracks the circle targets. GenerateCircle replaces all tracked circles with a new
 * field of random sizes and colours, and Update calls GameController.GameOver once no live circle
 * remains while the ball is idle. SetColors and AddHealth change one random live circle, Hidden
 * shrinks and destroys the circles, and Generate with CreateBlock lays out Block prefabs from a
 * comma-separated map.
 */
using DG.Tweening;
using Script;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Mathematics;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Serialization;

public class GridBuilder : MonoBehaviour
{
    private List<Block> blockMap = new List<Block>();
    private List<Circle> balls = new List<Circle>();

    /// <summary>
    /// Fixed seed 4: the same sequence of calls yields the same layout on every run.
    /// </summary>
    private Unity.Mathematics.Random _random = new Unity.Mathematics.Random(4);

    [FormerlySerializedAs("blocks")] [SerializeField]
    private Block[] blocks;

    public Circle circle;
    private GameController _gameController;
 
    public BallController _ball;

    private bool _isGenerate;


    /// <summary>
    /// Each map holds 42 comma-separated values read as a grid 7 wide. A 0 leaves a gap, and a
    /// value n picks blocks[n - 1].
    /// </summary>
    private string[] maps = new string[]
    {
        "0,1,1,0,1,1,0,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,0,2,2,2,2,2,0,0,0,0,2,0,0,0",
        "1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1"
    };

    void Start()
    {
        _gameController = FindObjectOfType<GameController>();   
    }

    public void GenerateCircle()
    {
        // Regeneration is refused outside the Game state, but it still runs when no GameController
        // was found.
        if(_gameController != null && _gameController.State != GameController.EState.Game) {
            return;
        }

        foreach (var ball in balls)
        {
            if (!ball.IsDestroyed())
            {
                Destroy(ball.gameObject);
            }               
        }
        // A fresh list drops references to circles that were destroyed elsewhere.
        balls = new List<Circle>();

        var randomColor = new Color[]
        {
            Color.blue,
            Color.red,
            Color.yellow
        };


        for (int y = 0; y < 10; y ++) {
            for (int x = 0; x < 5; x++)
            {                  
                // The outer loop value goes to the x parameter and the inner one to y. NextInt's
                // upper bound is exclusive, so one of the three colours is picked.
                CreateBall(y, x, _random.NextFloat(0.5f  , 1.5f), randomColor[_random.NextInt(0, 3)]);
            }
        }
    }

    private void CreateBall(float x, float y, float size, Color color) {
        // The template is rescaled as well as the copy, so the template keeps the last size used.
        circle.transform.localScale = new Vector3(size / 10f, size / 10f);

        var newCircle = Instantiate(circle, this.gameObject.transform);
        newCircle.transform.localScale = new Vector3(size / 10f, size / 10f);

        var bounds = newCircle.GetComponent<Renderer>().bounds;
        var extents = bounds.extents;

        // Width holds the half-width taken from the renderer bounds.
        newCircle.Width = extents.x;
        newCircle.Color = color;
        var rowOffset = y % 2 == 0 ? 1 : 2; 
        // NextFloat with equal bounds yields 1.5 and 1, so spacing is fixed: x = 3 and y = 2 give
        // offset 1 and a position 5.5 right of and 2 below the builder.
        newCircle.transform.position = new Vector3(rowOffset + x * _random.NextFloat(1.5f, 1.5f) + this.gameObject.transform.position.x, -y * _random.NextFloat(1, 1) + this.gameObject.transform.position.y);
       
        var mousePosition = Input.mousePosition;
        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

        mousePosition.z = transform.position.z;
        // The limit is 300 pixels short of the screen's right edge, the same limit Player and
        // RightWall use. Circles beyond it are destroyed and never tracked.
        var rightEdge = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - 300, Screen.height, mousePosition.z));

        if(rightEdge.x < newCircle.gameObject.transform.position.x){                    
            Destroy(newCircle.gameObject);
            return;
        }

        balls.Add(newCircle);
    }

    public void Hidden()
    {
        foreach (var ball in balls)
        {
            if(!ball.IsDestroyed())
            {
              // Each live circle shrinks to zero over one second and is destroyed when the tween
              // finishes; the list keeps the references.
              ball.transform.DOScale(0, 1).OnComplete((() =>
              {
                  Destroy(ball.gameObject);
              }));

            }             
        }    
    }

    public void SetColors(Color color)
    {
        Circle target = null;

        // Only circles of another colour qualify. The chosen one turns yellow whatever colour was
        // passed, and nothing changes if none qualify.
        var candidates = balls.Where(x=> x.Color != color).Where(x=> !x.IsDestroyed());

        if(candidates.Count() > 0) {
            target = candidates.ElementAt(_random.NextInt(0, candidates.Count()));
        }

        if(target != null) {
            target.Color = Color.yellow;
        }
       
    }
    public void AddHealth(int h)
    {
        Circle target = null;

        var candidates = balls.Where(x => !x.IsDestroyed());

        if (candidates.Count() > 0)
        {
            target = candidates.ElementAt(_random.NextInt(0, candidates.Count()));
        }

        if (target == null) { 
            return;
        }

        // Health and MaxHealth rise together.
        target.Health += h; 
        target.MaxHealth += h;
    }

    private void Generate()
    {
        _isGenerate = true
            ;

        blockMap = new List<Block>();

        var i = 0;
        // GroupBy on a running index mod 7 gathers every seventh value: index 9 lands in group 2
        // at position 1, so result[2][1] holds it. Level 1 reads the first map.
        var result = maps[_gameController.Level - 1].Split(",").Select(x => int.Parse(x)).GroupBy(x => i++ % 7).Select(x => x.ToArray()).ToArray();

        for (int y = 0; y < result.Count(); y++)
        {
            for (int x = 0; x < result[y].Count(); x++)
            {
                if (result[y][x] > 0)
                {
                    // The group number becomes X and the position within the group becomes Y, so
                    // index 9 is placed 5 units right of and 1.2 below the builder.
                    var block = CreateBlock(y, x, result[y][x] - 1);

                    // NextInt(0, 5) returns 0 to 4, so about one block in five gets Buff = 1 and a
                    // visible Highlight.
                    if (_random.NextInt(0, 5) == 4)
                    {
                        var highlight = block.gameObject.transform.Find("Highlight");

                        block.Buff = 1;
                        highlight.gameObject.SetActive(true);
                    }
                }
            }
        }



        _isGenerate = false;
    }

    public Block CreateBlock(int x, int y, int blockId = 0)
    {
        var template = Instantiate(blocks[blockId], this.gameObject.transform);

        template.X = x;
        template.Y = y;

        template.gameObject.transform.parent = this.gameObject.transform;

        // The local position is reset and then overwritten with a world position: x = 1 + 2X and y
        // = -0.5 - 0.7Y, relative to the builder.
        template.gameObject.transform.localPosition = new Vector2(0, 0);
        template.gameObject.transform.position = new Vector2(1 + x * 2f + this.gameObject.transform.position.x, -0.5f + -y * 0.7f + this.gameObject.transform.position.y);

        blockMap.Add(template);

        return template;
    }

    private void Update()
    {
        if (_gameController.State == GameController.EState.Game && !_ball.ballIsActive)
        {
            // Circles are counted only while the ball is idle in the Game state; when none are
            // live, GameOver is called.
            var liveCircles = balls.Where(x => !x.IsDestroyed()).Count();

            if (liveCircles == 0)
            {
                _gameController.GameOver();
            }
        }
    }
}
