/*
 * Serializable holders for the lobby background: LobbyBg forwards scene start and end to
 * LobbyCarList, which swaps the car model under its container and shows that model's step objects
 * up to a given stage. StartScene must run first so that the car already under the container,
 * child "000", is known and destroyed by the first Change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DorteRia
{

    [Serializable]
    public class LobbyBg
    {
        public LobbyCarList cars;

        public void StartScene()
        {
            cars.StartScene();
        }

        public void EndScene()
        {
            cars.EndScene();
        }

    }

    [Serializable]
    public class LobbyCarList
    {
        public GameObject container;
        public List<GameObject> list;

        GameObject current;
        GameObject step;
        List<GameObject> steps = new List<GameObject>();

        public void StartScene()
        {
            current = container.transform.Find("000").gameObject;
        }

        /// <summary>
        /// id is 1-based into list, so id 3 instantiates list[2]; step uses the same numbering as
        /// InitSteps.
        /// </summary>
        public void Change(int id, int step = 1)
        {
            if(current)
                GameObject.Destroy(current);

            current = null;
            current = GameObject.Instantiate(list[id - 1]);
            current.transform.parent = container.transform;
            current.transform.localPosition = Vector3.zero;

            FindSteps();
            InitSteps(step);
        }

        private void FindSteps()
        {
            steps.Clear();

            // Expects children of "step" named "01", "02" and so on, in order; a missing name
            // makes Find return null and the .gameObject access throws.
            GameObject child_ = current.transform.Find("step").gameObject;

            GameObject tStep;

            for ( int i = 0; i < child_.transform.childCount; i++ )
            {
                tStep = child_.transform.Find((i + 1).ToString("00")).gameObject;
                steps.Add(tStep);
            }
        }

        private void InitSteps(int lastStep)
        {
            GameObject tStep;

            for(int i = 0; i < steps.Count;i++)
            {
                tStep = steps[i];
                // Only stages before lastStep are shown: lastStep 3 activates "01" and "02" and
                // hides the rest, while lastStep 1 hides them all.
                if(i < lastStep -1)
                {
                    tStep.SetActive(true);
                }
                else
                {
                    tStep.SetActive(false);
                }
            }
        }

        public GameObject GetStep()
        {
            return step;
        }

        /// <summary>
        /// step is 1-based; the shown object becomes what GetStep returns, which stays null until
        /// this runs.
        /// </summary>
        public void NextStep(int step, bool ani = false)
        {
            steps[step - 1].SetActive(true);
            this.step = steps[step - 1];
        }

        public void EndScene()
        {

        }

    }
}
